// Stands in for Simple Android Notifications (Assets.SimpleAndroidNotifications): scheduled notifications are logged and kept in memory until cancelled.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Message
    }

    public enum NotificationExecuteMode
    {
        Exact
    }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public bool Sound = true;
        public NotificationIcon SmallIcon;
        public string LargeIcon;
        public NotificationExecuteMode ExecuteMode;
    }

    public static class NotificationIdHandler
    {
        public static int GetNotificationId() => NotificationManager.Scheduled.Select(n => n.Id).DefaultIfEmpty(0).Max() + 1;
    }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        public static void SendCustom(NotificationParams notificationParams)
        {
            Debug.Log("[Notifications] #" + notificationParams.Id + " in " + notificationParams.Delay + ": " + notificationParams.Title + " - " + notificationParams.Message);
            Scheduled.Add(notificationParams);
        }

        public static void CancelAll()
        {
            Debug.Log("[Notifications] all cancelled");
            Scheduled.Clear();
        }
    }
}
