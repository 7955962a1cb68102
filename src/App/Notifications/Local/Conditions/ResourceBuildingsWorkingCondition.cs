/*
 * Checks whether any farm is still producing, meaning it is working and has resources left to
 * collect. The result is then compared with the wanted value, so a negative condition passes when
 * no farm is producing.
 */
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Notifications.Local.Conditions
{
    public class ResourceBuildingsWorkingCondition : INotificationCondition
    {
        public ResourceBuildingsWorkingCondition(bool isPositiveCondition)
        {
            IsPositiveCondition = isPositiveCondition;
        }


        public LocalNotificationCondition Condition => LocalNotificationCondition.ResourceBuildingsWorking;
        public bool IsPositiveCondition { get; private set; }

        public bool IsSatisfied()
        {
            // Every object returned for the Farm type is cast to FarmObject below.
            var farms = MapManager.GetInteractionObjectsByBuildingType(InteractionObjectType.Farm);
            var isResourceBuildingWorking = false;
            foreach (var farm in farms)
            {
                var farmObject = (FarmObject)farm;
                // A farm that is working but has all its resources collected does not count. One
                // producing farm is enough to stop the loop.
                if (farmObject.IsWorking() && !farmObject.AllResourcesCollected())
                {
                    isResourceBuildingWorking = true;
                    break;
                }
            }

            // With no farms at all the flag stays false, so a negative condition is satisfied.
            return IsPositiveCondition && isResourceBuildingWorking
                   || !IsPositiveCondition && !isResourceBuildingWorking;
        }
    }
}
