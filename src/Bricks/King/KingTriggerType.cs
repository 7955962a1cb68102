namespace Welvalin.Bricks.King
{
    public enum KingTriggerType
    {
        Default = 0,
        HealthValue = 1,
        BricksDestroyedCount = 2,
        TimeFromStartInSeconds = 3
    }
}
