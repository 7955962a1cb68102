/*
 * Message of type BonusCaught carrying a BonusMode. It mirrors the bonus-appeared message except
 * for its type tag, which routes it to different listeners.
 */
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public class BonusCaughtMessage : IMessage
    {
        #region Public

        public BonusCaughtMessage(BonusMode bonusMode)
        {
            BonusMode = bonusMode;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.BonusCaught;

        public BonusMode BonusMode { get; private set; }

        #endregion
    }
}
