/*
 * Message of type QuestComplete carrying a quest id and its QuestType. The constructor argument
 * questsId is stored in QuestId, and both values have private setters.
 */
using Welvalin.Quests.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class QuestCompleteMessage : IMessage
    {
        #region Public

        public QuestCompleteMessage(int questsId, QuestType questType)
        {
            QuestId = questsId;
            QuestType = questType;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.QuestComplete;

        public int QuestId { get; private set; }

        public QuestType QuestType { get; private set; }

        #endregion
    }
}
