/*
 * Message of type UpgratInteractionObject describing an interaction object change with three enum
 * values: its InteractionObjectType, its InteractionObjectAlias and the target
 * InteractionObjectStatus. All three are fixed by the constructor, in that argument order, and
 * have private setters.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class UpgrateInteractionObjectMessage : IMessage
    {
        #region Public

        public UpgrateInteractionObjectMessage(InteractionObjectType objectType, InteractionObjectAlias objectAlias,
            InteractionObjectStatus objectTargetStatus)
        {
            ObjectType = objectType;
            ObjectAlias = objectAlias;
            ObjectTargetStatus = objectTargetStatus;
        }

        #endregion

        #region IMessage

        public MessageType Type => MessageType.UpgratInteractionObject;

        public InteractionObjectType ObjectType { get; private set; }

        public InteractionObjectAlias ObjectAlias { get; private set; }

        public InteractionObjectStatus ObjectTargetStatus { get; private set; }

        #endregion
    }
}
