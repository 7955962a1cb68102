/*
 * Message of type InteractiveObjectEnabled carrying one InteractionObjectAlias set by the
 * constructor. It has the same shape as the building-completed message, but its different type tag
 * routes it to other listeners.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class InteractiveObjectEnabledMessage : IMessage
    {
        #region Public

        public InteractiveObjectEnabledMessage(InteractionObjectAlias objectAlias)
        {
            ObjectAlias = objectAlias;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.InteractiveObjectEnabled;

        public InteractionObjectAlias ObjectAlias { get; private set; }

        #endregion
        
        
    }
}
