namespace TapFramework.Ads
{
    public enum AdPlacement
    {
        Currency,
        DoubleSpin,
        DoubleGift,
        LevelPack,
        LevelSpin
    }
}
