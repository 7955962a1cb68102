/*
 * Message of type AllInteractionObjectsConsumedForQuests that bundles a quest id, its QuestType
 * and the InteractionObjectConsumable involved into one object for listeners of that type.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests.Enums;

namespace Welvalin.EventSystem.Messages
{
    public sealed class AllInteractionObjectsConsumedForQuestsMessage : IMessage
    {
        #region Public

        /// <summary>
        /// Arguments come in the order id, quest type, consumable; each is stored unchanged behind
        /// a private setter.
        /// </summary>
        public AllInteractionObjectsConsumedForQuestsMessage(int questsId, QuestType questType,
            InteractionObjectConsumable objectConsumable)
        {
            QuestId = questsId;
            QuestType = questType;
            InteractionObjectConsumable = objectConsumable;
        }

        #endregion

        #region IMessage

        public MessageType Type => MessageType.AllInteractionObjectsConsumedForQuests;

        public int QuestId { get; private set; }

        public QuestType QuestType { get; private set; }

        public InteractionObjectConsumable InteractionObjectConsumable { get; private set; }

        #endregion
    }
}
