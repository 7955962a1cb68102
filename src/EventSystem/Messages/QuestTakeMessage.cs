/*
 * Message of type QuestTakeMessage carrying a quest id and a QuestType, both fixed by the
 * constructor; it has the same shape as the quest started and complete messages.
 */
using Welvalin.Quests.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class QuestTakeMessage : IMessage
    {
        public QuestTakeMessage(int questsId, QuestType questType)
        {
            QuestId = questsId;
            QuestType = questType;
        }

        #region IMessage

        public MessageType Type => MessageType.QuestTakeMessage;

        public int QuestId { get; private set; }

        public QuestType QuestType { get; private set; }

        #endregion
    }
}
