/*
 * Message of type AfterInteractionBuildingCompleted carrying an InteractionObjectAlias, so
 * listeners for that type can tell which object it concerns; only the constructor assigns the
 * alias.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class AfterInteractionBuildingCompletedMessage : IMessage
    {
        #region Public

        public AfterInteractionBuildingCompletedMessage(InteractionObjectAlias objectAlias)
        {
            ObjectAlias = objectAlias;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.AfterInteractionBuildingCompleted;

        public InteractionObjectAlias ObjectAlias { get; private set; }

        #endregion
        
        
    }
}
