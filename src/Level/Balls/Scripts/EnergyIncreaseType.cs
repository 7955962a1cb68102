namespace Welvalin.Level.Balls.Scripts
{
    public enum EnergyIncreaseType
    {
        TimeRecovery,
        VideoReward,
        RecoverySpeedUp
    }
}
