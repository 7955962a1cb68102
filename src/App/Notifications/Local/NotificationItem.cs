/*
 * Serializable notification entry: a delay in seconds, a localization key for the body text, and
 * the conditions that must all hold for it to be scheduled.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Welvalin.App.Notifications.Local
{
    [Serializable]
    public class NotificationItem
    {
        [SerializeField] private int _startInterval;
        [SerializeField] private string _bodyLocalizationKey;
        [SerializeField] private ConditionItem[] _conditionItems;


        public int StartInterval => _startInterval;
        public string BodyLocalizationKey => _bodyLocalizationKey;

        public bool IsValid()
        {
            // An entry with no conditions is always valid. Otherwise every condition is evaluated
            // against the current game state.
            return _conditionItems.Length == 0 || _conditionItems.All(x => x.IsConditionSatisfied());
        }
    }
}
