/*
 * Sealed message of type LevelUnlock carrying one level id, which listeners for that type read
 * from the LevelId property.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public sealed class LevelUnlockMessage : IMessage
    {
        #region Public

        public LevelUnlockMessage(int levelId)
        {
            LevelId = levelId;
        }

        #endregion

        #region IMessage 

        public MessageType Type => MessageType.LevelUnlock;

        public int LevelId { get; private set; }

        #endregion
    }
}
