namespace TapFramework.LevelPacks
{
    /// <summary>
    /// A level made by the generator from a seed and a row of its parameter table.
    /// </summary>
    public class BakedLevelConfig : LevelConfig
    {
        public int seed;
        public int parametersID;
    }
}
