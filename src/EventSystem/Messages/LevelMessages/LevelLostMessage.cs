/*
 * Message of type LevelLost carrying the integer id of the level, which only the constructor
 * assigns, through a private setter.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public class LevelLostMessage : IMessage
    {
        #region Public

        public LevelLostMessage(int levelId)
        {
            LevelId = levelId;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.LevelLost;

        public int LevelId { get;private set; }

        #endregion
    }
}
