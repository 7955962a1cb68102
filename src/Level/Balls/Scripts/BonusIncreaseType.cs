namespace Welvalin.Level.Balls.Scripts
{
    public enum BonusIncreaseType
    {
        FreePrize,
        ByModal,
        Buy,
        VideoReward
    }
}
