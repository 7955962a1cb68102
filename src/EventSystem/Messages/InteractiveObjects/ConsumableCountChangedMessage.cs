/*
 * Message of type ConsumableCountChanged pairing an InteractionObjectConsumable with an integer
 * count. Both are plain public fields, so unlike the readonly or private-set payloads of other
 * messages, they stay writable after construction.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class ConsumableCountChangedMessage : IMessage
    {
        #region Variables

        public InteractionObjectConsumable Consumable;
        public int Count;

        #endregion
        
        #region Public

        public ConsumableCountChangedMessage(InteractionObjectConsumable consumable, int count)
        {
            Consumable = consumable;
            Count = count;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.ConsumableCountChanged;

        #endregion
    }
}
