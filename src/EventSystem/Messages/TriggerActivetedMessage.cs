/*
 * Message of type TriggerActiveted carrying the Trigger given to the constructor, exposed through
 * a private-set property so that listeners can read it but not replace it.
 */
using Welvalin.Triggers;

namespace Welvalin.EventSystem.Messages
{
    public class TriggerActivetedMessage : IMessage
    {
        #region Public

        public TriggerActivetedMessage(Trigger trigger)
        {
            Trigger = trigger;
        }

        #endregion
        
        #region IMessage

        public Trigger Trigger { get; private set; }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.TriggerActiveted;

        #endregion
    }
}
