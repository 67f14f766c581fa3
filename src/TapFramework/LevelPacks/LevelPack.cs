using System;
using System.Collections.Generic;

namespace TapFramework.LevelPacks
{
    [Serializable]
    public class LevelPack
    {
        public List<LevelConfig> levels;
    }
}
