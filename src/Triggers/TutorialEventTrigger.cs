/*
 * Fires once when a TutorialEvent message carries the configured tutorial type, then unsubscribes.
 * The type is saved as an integer under TutorialType alongside the base fields.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;

namespace Welvalin.Triggers {
    public sealed class TutorialEventTrigger : Trigger {
        private const string TutorialTypeKey = "TutorialType";

        public TutorialType TutorialType;

        public TutorialEventTrigger() {
            Type = TriggerType.TutorialEvent;
        }

        public override JSONObject ToJson() {
            var jsonObject = base.ToJson();
            jsonObject.AddField(TutorialTypeKey, (int) TutorialType);
            return jsonObject;
        }

        protected override void FromJson(JSONObject @object) {
            base.FromJson(@object);
            TutorialType = (TutorialType) (int) @object[TutorialTypeKey].i;
        }

        public override void BindListener() {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.TutorialEvent, HandleMessage, ListenerPriority.HighLevel);
        }

        private bool HandleMessage(IMessage msg) {
            if (IsTriggered) {
                return false;
            }

            // The cast relies on BindListener subscribing this handler only to TutorialEvent
            // messages.
            var message = (TutorialEventMessage) msg;

            // Non-matching types leave the trigger untriggered and still subscribed.
            if (message.TutorialType == TutorialType) {
                IsTriggered = true;
                // The listener is removed after the setter, which has just re-bound it through
                // BindListener.
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.TutorialEvent, HandleMessage, ListenerPriority.HighLevel);
            }

            return false;
        }
    }
}
