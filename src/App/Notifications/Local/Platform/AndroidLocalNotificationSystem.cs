/*
 * Android notification backend built on the SimpleAndroidNotifications manager. Each scheduled
 * notification gets a new id from NotificationIdHandler and a delay measured from the moment of
 * the call. It uses the localized app name as its title and fires in exact mode.
 */
using Assets.SimpleAndroidNotifications;
using I2.Loc;
using Welvalin.App.Notifications.Local.Interfaces;
using System;
using Entry = Assets.SimpleAndroidNotifications.NotificationManager;

namespace Welvalin.App.Notifications.Local.Platform
{
    public class AndroidLocalNotificationSystem : ILocalNotificationSystem
    {
        /// <summary>
        /// Registration has an empty body on this platform.
        /// </summary>
        public void RegisterForNotifications()
        {
        }

        public void ScheduleNotification(DateTime fireDate, string text, string sound = null)
        {
            var notificationParams = new NotificationParams
            {
                Id = NotificationIdHandler.GetNotificationId(),
                Delay = fireDate.Subtract(DateTime.Now),
                Title = ScriptLocalization.Main.App_name,
                Message = text,
                Sound = true,
                SmallIcon = NotificationIcon.Message,
                LargeIcon = "app_icon",
                ExecuteMode = NotificationExecuteMode.Exact
            };

            Entry.SendCustom(notificationParams);
        }

        public void ClearNotifications()
        {
            // Cancels every notification sent through this manager, not only those from the
            // current schedule.
            Entry.CancelAll();
        }
    }
}
