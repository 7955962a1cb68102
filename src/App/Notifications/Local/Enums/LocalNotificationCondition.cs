namespace Welvalin.App.Notifications.Local.Enums
{
    public enum LocalNotificationCondition
    {
        Level1Completed = 0,
        ResourceBuildingsWorking = 1,
        ChestAvailable = 2
    }
}
