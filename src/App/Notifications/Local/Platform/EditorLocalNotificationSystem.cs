/*
 * Notification backend that only logs each scheduled time and text to the Unity console.
 * Registering and clearing do nothing.
 */
using Welvalin.App.Notifications.Local.Interfaces;
using System;
using UnityEngine;

namespace Welvalin.App.Notifications.Local.Platform
{
    public class EditorLocalNotificationSystem : ILocalNotificationSystem
    {
        public void RegisterForNotifications()
        {
        }

        public void ScheduleNotification(DateTime fireDate, string text, string sound = null)
        {
            Debug.LogFormat($"[LocalNotification]:  time: [{fireDate}] {text}");
        }

        public void ClearNotifications()
        {
        }
    }
}
