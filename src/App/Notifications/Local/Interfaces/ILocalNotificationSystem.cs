using System;

namespace Welvalin.App.Notifications.Local.Interfaces
{
    public interface ILocalNotificationSystem
    {
        void RegisterForNotifications();

        void ScheduleNotification(DateTime fireDate, string text, string sound = null);

        void ClearNotifications();
    }
}
