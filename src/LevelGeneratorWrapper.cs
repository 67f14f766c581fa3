using UnityEngine.Events;

/// <summary>
/// The game's entry to the level generator: a generated level is reported through an event, a
/// prebaked one is returned at once.
/// </summary>
public static class LevelGeneratorWrapper
{
    /// <summary>
    /// Raised with the level made by GenerateLevel and the seed it was made from.
    /// </summary>
    public static UnityAction<LevelModel, int> LevelGenerationComplete;

    /// <summary>
    /// Generates synchronously, so listeners hear of the level before this call returns.
    /// </summary>
    public static void GenerateLevel(int seed, int parametersID)
    {
        LevelModel levelModel = LevelGenerator.Generate(seed, parametersID);

        if (LevelGenerationComplete != null)
        {
            LevelGenerationComplete(levelModel, seed);
        }
    }

    /// <summary>
    /// The same seed and parametersID always give the same level.
    /// </summary>
    public static LevelModel GeneratePrebakedLevel(int seed, int parametersID)
    {
        return LevelGenerator.Generate(seed, parametersID);
    }
}
