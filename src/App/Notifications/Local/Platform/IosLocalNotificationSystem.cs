/*
 * Implements the local notification interface with empty bodies, so registering, scheduling and
 * clearing through this type have no effect.
 */
using Welvalin.App.Notifications.Local.Interfaces;
using System;

namespace Welvalin.App.Notifications.Local.Platform
{
    public class IosLocalNotificationSystem : ILocalNotificationSystem
    {
        public void RegisterForNotifications()
        {
        }

        public void ScheduleNotification(DateTime fireDate, string text, string sound = null)
        {
        }

        public void ClearNotifications()
        {
        }
    }
}
