/*
 * Schedules local notifications each time the app is paused. Existing ones are cleared, items
 * whose conditions currently hold are kept and sorted by start delay, and each fire time is
 * adjusted. Adjustment moves times out of the quiet hours and keeps a minimum gap after the
 * previous notification. Awake creates the Android notification system, so scheduling always goes
 * through it.
 */
using I2.Loc;
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using Welvalin.App.Notifications.Local.Platform;
using Welvalin.Shared.Utils;
using System;
using System.Linq;
using UnityEngine;

namespace Welvalin.App.Notifications.Local
{
    public class LocalNotificationsManager : MonoSingleton<LocalNotificationsManager>
    {
        /// <summary>
        /// Quiet hours run from _disableTimeFrom in the evening to _disableTimeTo in the morning.
        /// With 22 and 10, fire times are allowed from 10:00 to 21:59.
        /// </summary>
        [SerializeField] private int _disableTimeFrom = 22;
        [SerializeField] private int _disableTimeTo = 10;
        /// <summary>
        /// Four hours, counted in seconds.
        /// </summary>
        [SerializeField] private int _minimumSecondsBetweenNotifications = 4 * 60 * 60;
        [SerializeField] private NotificationItem[] _notificationItems;

        private ILocalNotificationSystem _notificationSystem;

        protected override void Awake()
        {
            base.Awake();
            _notificationSystem = new AndroidLocalNotificationSystem();
            _notificationSystem.ClearNotifications();
            _notificationSystem.RegisterForNotifications();
        }

        public void Schedule()
        {
            // Earlier notifications are cancelled first, so each pause replaces the whole
            // schedule.
            _notificationSystem.ClearNotifications();

            var validItems = _notificationItems
                .Where(notificationItem => notificationItem.IsValid())
                .OrderBy(notificationItem => notificationItem.StartInterval)
                .ToList();

            if (validItems.Count == 0)
            {
                return;
            }


            // The gap is also measured from now, so even the first notification fires at least the
            // minimum gap after the pause. For example, at 12:00 an item with a one-hour interval
            // moves from 13:00 to 16:00. A second item with a two-hour interval is due at 14:00,
            // comes before 16:00, and so moves to 20:00.
            var prevFiredNotificationDate = DateTime.Now;
            var cachedDateTime = DateTime.Now;
            foreach (var validItem in validItems)
            {
                // All start intervals are counted from the same moment, not from the previous
                // notification.
                var fireDate = cachedDateTime.AddSeconds(validItem.StartInterval);
                if (!IsValidFireDate(fireDate))
                {
                    fireDate = ModifyFireDate(fireDate);
                }

                var gapWithPreviousNotifications = fireDate.Subtract(prevFiredNotificationDate).TotalSeconds;
                if (gapWithPreviousNotifications < _minimumSecondsBetweenNotifications)
                {
                    // A time pushed forward by the gap can land in quiet hours again, so it is
                    // checked and moved once more.
                    fireDate = prevFiredNotificationDate.AddSeconds(_minimumSecondsBetweenNotifications);
                    if (!IsValidFireDate(fireDate))
                    {
                        fireDate = ModifyFireDate(fireDate);
                    }
                }

                prevFiredNotificationDate = fireDate;

                _notificationSystem.ScheduleNotification(fireDate, ScriptLocalization.Get(validItem.BodyLocalizationKey));
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Only the pause event schedules. Resuming does nothing here.
            if (!pauseStatus)
            {
                return;
            }

            Schedule();
        }

        private bool IsValidFireDate(DateTime dateTime)
        {
            // The hour must be at least the end of quiet hours and below their start. This works
            // only while _disableTimeTo is less than _disableTimeFrom.
            return dateTime.Hour >= _disableTimeTo && dateTime.Hour < _disableTimeFrom;
        }

        /// <summary>
        /// Returns the next end of quiet hours. With the defaults, 03:00 becomes 10:00 the same day
        /// and 23:30 becomes 10:00 the next day.
        /// </summary>
        private DateTime ModifyFireDate(DateTime fireDate)
        {
            if (fireDate.Hour >= 0 && fireDate.Hour <= _disableTimeTo)
            {
                return fireDate.Date.Add(new TimeSpan(_disableTimeTo, 0, 0));
            }

            var tomorrow = fireDate.AddDays(1);
            return tomorrow.Date.Add(new TimeSpan(_disableTimeTo, 0, 0));
        }
    }
}
