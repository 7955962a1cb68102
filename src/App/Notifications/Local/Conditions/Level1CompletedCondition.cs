/*
 * Checks whether house 1 is opened and compares the result with the wanted value. A positive
 * condition passes when the house is opened, a negative one when it is not.
 */
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Notifications.Local.Conditions
{
    public class Level1CompletedCondition : INotificationCondition
    {
        public Level1CompletedCondition(bool isPositiveCondition)
        {
            IsPositiveCondition = isPositiveCondition;
        }


        public LocalNotificationCondition Condition => LocalNotificationCondition.Level1Completed;
        public bool IsPositiveCondition { get; private set; }

        public bool IsSatisfied()
        {
            var house = MapManager.GetHouseById(1);
            // A missing house counts as not completed, so only a negative condition is satisfied
            // here.
            if (house == null)
            {
                return !IsPositiveCondition;
            }

            var isCompleted = house.IsOpened();
            // Passes when the opened state equals IsPositiveCondition.
            return IsPositiveCondition && isCompleted
                   || !IsPositiveCondition && !isCompleted;
        }
    }
}
