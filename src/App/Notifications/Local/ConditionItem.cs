/*
 * Serializable pair of a notification condition type and an expected boolean. It is checked by
 * building the matching condition object on each call.
 */
using Welvalin.App.Notifications.Local.Conditions;
using Welvalin.App.Notifications.Local.Enums;
using System;
using UnityEngine;

namespace Welvalin.App.Notifications.Local
{
    [Serializable]
    public class ConditionItem
    {
        [SerializeField] private LocalNotificationCondition _type;
        /// <summary>
        /// Passed to the condition as isPositiveCondition. True requires the state to hold, false
        /// requires it not to hold.
        /// </summary>
        [SerializeField] private bool _value;

        public bool IsConditionSatisfied()
        {
            // A new condition object is made on every check, so each result reads the current game
            // state.
            switch (_type)
            {
                case LocalNotificationCondition.Level1Completed:
                    return new Level1CompletedCondition(_value).IsSatisfied();
                case LocalNotificationCondition.ResourceBuildingsWorking:
                    return new ResourceBuildingsWorkingCondition(_value).IsSatisfied();
                case LocalNotificationCondition.ChestAvailable:
                    return new ChestAvailableCondition(_value).IsSatisfied();
                default:
                    // An unknown type is never satisfied, so any notification that lists it is
                    // never scheduled.
                    return false;
            }
        }
    }
}
