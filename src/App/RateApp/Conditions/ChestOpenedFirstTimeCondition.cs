/*
 * Rate-app trigger for the first opening of the daily chest. IsDone is true once the chest has
 * been opened at least once. Register listens for chest-opened messages, and the first one marked
 * as a first-time opening runs the callback once and removes the listener.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using System;

namespace Welvalin.App.RateApp.Conditions
{
    public class ChestOpenedFirstTimeCondition : IRateAppCondition
    {
        private Action<IRateAppCondition> _onConditionHappened;
        public bool IsRegistered { get; private set; }
        /// <summary>
        /// This trigger does not ask for the reject button to be shown.
        /// </summary>
        public bool ShowRejectRateButton => false;

        public bool IsDone()
        {
            return !MapManager.DailyChest.IsNeverOpened();
        }

        public void Register(Action<IRateAppCondition> onConditionHappened)
        {
            _onConditionHappened = onConditionHappened;
            MessagingSystem.Instance.AddListener(Welvalin.EventSystem.Messages.MessageType.ChestOpened,
                ChestOpenedHandler, ListenerPriority.MiddleLevel);
            IsRegistered = true;
        }

        public void Unregister()
        {
            // Skips removal when never registered or when the messaging singleton is gone, and
            // resets the flag in every case.
            if (IsRegistered && MessagingSystem.Instance != null)
            {
                MessagingSystem.Instance.RemoveListener(Welvalin.EventSystem.Messages.MessageType.ChestOpened,
                    ChestOpenedHandler, ListenerPriority.MiddleLevel);
            }

            IsRegistered = false;
        }

        private bool ChestOpenedHandler(IMessage message)
        {
            var chestOpenedMessage = (ChestOpenedMessage)message;
            // Later openings are ignored and the listener stays in place until a first-time
            // opening arrives.
            if (chestOpenedMessage.IsFirstTimeOpened)
            {
                _onConditionHappened.Invoke(this);
                Unregister();
            }

            return false;
        }
    }
}
