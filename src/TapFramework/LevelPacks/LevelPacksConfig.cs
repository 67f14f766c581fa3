using System.Collections.Generic;
using TapFramework.Utils.Structures;
using UnityEngine;

namespace TapFramework.LevelPacks
{
    public class LevelPacksConfig : ScriptableObject
    {
        public List<LevelPack> packs;

        /// <summary>
        /// The level at (pack, level index), or null when either index is out of range.
        /// </summary>
        public LevelConfig GetLevel(Tuple<int, int> level)
        {
            if (level == null || packs == null || level.first < 0 || level.first >= packs.Count)
            {
                return null;
            }
            var pack = packs[level.first];
            if (pack == null || pack.levels == null || level.second < 0 || level.second >= pack.levels.Count)
            {
                return null;
            }
            return pack.levels[level.second];
        }
    }
}
