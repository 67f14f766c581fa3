/// <summary>
/// The level editor's entry point; only its loaded level is read by the game.
/// </summary>
public class LevelEditorController
{
    /// <summary>
    /// There is no editor in this build, so no level is ever loaded: always null.
    /// </summary>
    public static SerializedLevelModel GetCurrentLoadedLevel() => null;
}
