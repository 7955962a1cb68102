/*
 * Message of type QuestStarted with the same payload as the quest-complete message, a quest id and
 * a QuestType, differing only in the type tag that selects its listeners.
 */
using Welvalin.Quests.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class QuestStartedMessage : IMessage
    {
        #region Public

        public QuestStartedMessage(int questsId, QuestType questType)
        {
            QuestId = questsId;
            QuestType = questType;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.QuestStarted;

        public int QuestId { get; private set; }

        public QuestType QuestType { get; private set; }

        #endregion
    }
}
