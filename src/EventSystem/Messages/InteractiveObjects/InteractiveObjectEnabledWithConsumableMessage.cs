/*
 * Message of type InteractiveObjectEnabledWithConsumable carrying an array of level ids, an
 * InteractionObjectConsumable and an object alias, all fixed in the constructor through private
 * setters.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class InteractiveObjectEnabledWithConsumableMessage : IMessage
    {
        #region Public

        public InteractiveObjectEnabledWithConsumableMessage(int[] levelIds,
            InteractionObjectConsumable objectConsumable, InteractionObjectAlias objectAlias)
        {
            // The array reference is stored as given, not copied, so later changes by the sender
            // are visible to receivers; it may also be null.
            LevelIds = levelIds;
            InteractionObjectConsumable = objectConsumable;
            ObjectAlias = objectAlias;
        }

        #endregion
        
        #region IMessage interface

        public MessageType Type => MessageType.InteractiveObjectEnabledWithConsumable;

        public int[] LevelIds { get; private set; }

        public InteractionObjectConsumable InteractionObjectConsumable { get; private set; }

        public InteractionObjectAlias ObjectAlias { get; private set; }

        #endregion
    }
}
