using UnityEngine;

namespace TapFramework.LevelPacks
{
    /// <summary>
    /// One level of a pack; the game knows the concrete kinds.
    /// </summary>
    public class LevelConfig : ScriptableObject
    {
        public bool isTutorial;
    }
}
