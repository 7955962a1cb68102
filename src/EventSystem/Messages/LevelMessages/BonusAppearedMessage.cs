/*
 * Message of type BonusAppeared carrying the BonusMode passed to the constructor, which listeners
 * can read through a private-set property.
 */
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public class BonusAppearedMessage : IMessage
    {
        #region Public

        public BonusAppearedMessage(BonusMode bonusMode)
        {
            BonusMode = bonusMode;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.BonusAppeared;

        public BonusMode BonusMode { get; private set; }

        #endregion
    }
}
