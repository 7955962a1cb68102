/*
 * Message of type BallProduced that reports a single BallCategory value, assigned once in the
 * constructor and exposed through a property with a private setter.
 */
using Welvalin.Balls.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class BallProducedMessage : IMessage
    {
        #region Public

        public BallProducedMessage(BallCategory category)
        {
            BallCategory = category;
        }

        #endregion
        
        #region IMessage interface

        public MessageType Type => MessageType.BallProduced;

        public BallCategory BallCategory { get; private set; }

        #endregion
    }
}
