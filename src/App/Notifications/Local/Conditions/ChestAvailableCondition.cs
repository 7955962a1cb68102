/*
 * Checks whether the daily chest's availability matches the wanted value. With a positive
 * condition it passes when the chest is available. With a negative one it passes when it is not.
 */
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Notifications.Local.Conditions
{
    public class ChestAvailableCondition : INotificationCondition
    {
        public ChestAvailableCondition(bool isPositiveCondition)
        {
            IsPositiveCondition = isPositiveCondition;
        }


        public LocalNotificationCondition Condition => LocalNotificationCondition.ChestAvailable;
        public bool IsPositiveCondition { get; private set; }

        public bool IsSatisfied()
        {
            var isSatisfied = MapManager.DailyChest.IsAvalilable();
            // This is equality of the two booleans: true when both are true or both are false.
            return IsPositiveCondition && isSatisfied
                   || !IsPositiveCondition && !isSatisfied;
        }
    }
}
