namespace Welvalin.App.NativeSharing.Messages
{
    public enum MessageType
    {
        AchievementCompleted,
        LevelCompletedFirstTime,
        NewWorldOpened
    }
}
