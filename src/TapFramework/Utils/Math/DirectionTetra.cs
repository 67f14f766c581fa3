namespace TapFramework.Utils.Math
{
    /// <summary>
    /// The four directions in clockwise order: adding 1 to the index turns a quarter clockwise.
    /// </summary>
    public enum DirectionTetra
    {
        N,
        E,
        S,
        W
    }
}
