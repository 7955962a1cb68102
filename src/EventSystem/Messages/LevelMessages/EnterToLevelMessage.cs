/*
 * Sealed message of type EnterToLevel carrying an integer level id, assigned by the constructor
 * and read through a private-set property.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public sealed class EnterToLevelMessage : IMessage
    {
        #region Public

        public EnterToLevelMessage(int levelId)
        {
            LevelId = levelId;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.EnterToLevel;

        public int LevelId { get; private set; }

        #endregion
    }
}
