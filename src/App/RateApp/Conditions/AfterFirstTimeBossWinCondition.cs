/*
 * Rate-app trigger tied to house 15 and dialog 3. IsDone reports whether house 15 is already
 * opened. Register stores a callback and listens for dialog-complete messages. When dialog 3
 * completes, the callback runs once and the listener is removed.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.Map.Houses.Models;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using System;

namespace Welvalin.App.RateApp.Conditions
{
    public class AfterFirstTimeBossWinCondition : IRateAppCondition
    {
        private Action<IRateAppCondition> _onConditionHappened;
        public bool IsRegistered { get; private set; }
        /// <summary>
        /// This trigger asks for the reject button to be shown.
        /// </summary>
        public bool ShowRejectRateButton => true;

        public bool IsDone()
        {
            var firstBossHouse = MapManager.GetHouseById(15);
            // A missing house counts as not done.
            return firstBossHouse != null && firstBossHouse.IsOpened();
        }

        public void Register(Action<IRateAppCondition> onConditionHappened)
        {
            _onConditionHappened = onConditionHappened;
            MessagingSystem.Instance.AddListener(Welvalin.EventSystem.Messages.MessageType.DialogComplete,
                DialogCompleteHandler, ListenerPriority.MiddleLevel);
            IsRegistered = true;
        }

        private bool DialogCompleteHandler(IMessage message)
        {
            var dialogCompleteMessage = (DialogCompleteMessage)message;
            if (dialogCompleteMessage.DialogId == 3)
            {
                // The callback runs before unregistering, so it fires at most once for each
                // Register call.
                _onConditionHappened.Invoke(this);
                Unregister();
            }

            return false;
        }

        public void Unregister()
        {
            // IsRegistered prevents removing a listener twice. The null check covers the messaging
            // singleton already being destroyed. Either way the flag is cleared.
            if (IsRegistered && MessagingSystem.Instance != null)
            {
                MessagingSystem.Instance.RemoveListener(Welvalin.EventSystem.Messages.MessageType.DialogComplete,
                    DialogCompleteHandler, ListenerPriority.MiddleLevel);
            }

            IsRegistered = false;
        }
    }
}
