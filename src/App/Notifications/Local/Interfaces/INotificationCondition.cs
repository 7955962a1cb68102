using Welvalin.App.Notifications.Local.Enums;

namespace Welvalin.App.Notifications.Local.Interfaces
{
    public interface INotificationCondition
    {
        LocalNotificationCondition Condition { get; }

        bool IsPositiveCondition { get; }

        bool IsSatisfied();
    }
}
