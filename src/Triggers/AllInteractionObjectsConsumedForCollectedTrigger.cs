/*
 * Quest trigger that fires once a message reports that all interaction objects of a given
 * consumable were consumed for a specific quest. It saves and restores the quest id, quest type
 * and consumable in its JSON, with the enums stored as ints. On the matching message it marks
 * itself triggered and unsubscribes.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class AllInteractionObjectsConsumedForCollectedTrigger : Trigger
    {
        /// <summary>
        /// JSON keys; ToJson and FromJson must use the same names for saved triggers to load.
        /// </summary>
        private const string QuestIdKey = "QuestId";
        private const string QuestTypeKey = "QuestType";
        private const string InteractionObjectConsumableKey = "InteractionObjectConsumable";

        public int QuestId;
        public QuestType QuestType;
        public InteractionObjectConsumable InteractionObjectConsumable;

        public AllInteractionObjectsConsumedForCollectedTrigger()
        {
            Type = TriggerType.AllInteractionObjectsConsumedForQuestsCollected;
        }

        public override JSONObject ToJson()
        {
            // Base fields are written first, then this trigger's fields, with the enums as
            // integers.
            var json = base.ToJson();
            json.AddField(QuestIdKey, QuestId);
            json.AddField(QuestTypeKey, (int)QuestType);
            json.AddField(InteractionObjectConsumableKey, (int)InteractionObjectConsumable);
            return json;
        }

        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);

            // The stored integer is read as a long and narrowed to int before being cast to the
            // enum.
            QuestId = (int)@object[QuestIdKey].i;
            QuestType = (QuestType)(int)@object[QuestTypeKey].i;
            InteractionObjectConsumable = (InteractionObjectConsumable)(int)@object[InteractionObjectConsumableKey].i;
        }

        public override void BindListener()
        {
            // Subscribes even when already triggered; the handler ignores messages in that case.
            MessagingSystem.Instance.AddListener(MessageType.AllInteractionObjectsConsumedForQuests,
                HandleAllInteractionObjectsConsumedForQuestsMessage, ListenerPriority.HighLevel);
        }

        private bool HandleAllInteractionObjectsConsumedForQuestsMessage(IMessage msg)
        {
            if (IsTriggered) return false;
            var message = (AllInteractionObjectsConsumedForQuestsMessage)msg;

            // All three fields must match, so a message for the same quest with another consumable
            // is ignored.
            if (message.QuestType == QuestType && message.QuestId == QuestId &&
                message.InteractionObjectConsumable == InteractionObjectConsumable)
            {
                IsTriggered = true;
                MessagingSystem.Instance.RemoveListener(MessageType.AllInteractionObjectsConsumedForQuests,
                    HandleAllInteractionObjectsConsumedForQuestsMessage, ListenerPriority.HighLevel);
            }
            // Returns false in every case, whether it fired or not.
            return false;
        }
    }
}
