/*
 * Fires when the level with the configured id is entered, and saves the id in its JSON. It does
 * not override the load-time check.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class EnterToLevelTrigger : Trigger
    {
        private const string LevelIdKey = "LevelId";
        public int LevelId;

        public EnterToLevelTrigger()
        {
            Type = TriggerType.EnterToLevel;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json.AddField(LevelIdKey, LevelId);
            return json;
        }

        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            LevelId = (int) @object[LevelIdKey].i;
        }

        public override void BindListener()
        {
            // Subscribes even when already triggered; the handler then ignores messages.
            MessagingSystem.Instance.AddListener(MessageType.EnterToLevel,
                HandleEnterToLevelMessage, ListenerPriority.HighLevel);
        }

        private bool HandleEnterToLevelMessage(IMessage msg)
        {
            if (IsTriggered) return false;
            var message = (EnterToLevelMessage) msg;

            // Entering any other level leaves it listening.
            if (message.LevelId == LevelId)
            {
                IsTriggered = true;
                MessagingSystem.Instance.RemoveListener(MessageType.EnterToLevel,
                    HandleEnterToLevelMessage, ListenerPriority.HighLevel);
            }
            return false;
        }
    }
}
