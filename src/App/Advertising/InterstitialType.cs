namespace Welvalin.App.Advertising
{
    public enum InterstitialType
    {
        LevelCompleted = 0,
        GameWaked = 1
    }
}
