/*
 * Fires when a ball of the configured category is produced; it saves the category as an int in its
 * JSON and unsubscribes once it fires.
 */
using Welvalin.Balls.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public sealed class BallProducedTrigger : Trigger
    {
        private const string BallCategoryKey = "BallCategory";

        public BallCategory BallCategory;

        public BallProducedTrigger()
        {
            Type = TriggerType.BallProduced;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json.AddField(BallCategoryKey, (int)BallCategory);
            return json;
        }

        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            BallCategory = (BallCategory)(int)@object[BallCategoryKey].i;
        }

        public override void BindListener()
        {
            // An instance that is already triggered never subscribes.
            if (IsTriggered) return;
            MessagingSystem.Instance.AddListener(MessageType.BallProduced, HandleBallProducedMessage,
                ListenerPriority.HighLevel);
        }

        private bool HandleBallProducedMessage(IMessage msg)
        {
            if (IsTriggered) return false;
            var message = (BallProducedMessage)msg;

            if (message.BallCategory == BallCategory)
            {
                IsTriggered = true;
                MessagingSystem.Instance.RemoveListener(MessageType.BallProduced, HandleBallProducedMessage,
                    ListenerPriority.HighLevel);
            }

            // True only on the call that fires, since an instance that is already triggered
            // returns false above.
            return IsTriggered;
        }
    }
}
