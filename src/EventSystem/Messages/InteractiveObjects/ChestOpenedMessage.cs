/*
 * Message of type ChestOpened carrying a ChestBonusType and a first-opening flag. Both are
 * readonly fields, and the constructor takes the chest type first and the flag second.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class ChestOpenedMessage : IMessage
    {
        #region Variables

        public readonly bool IsFirstTimeOpened;
        public readonly ChestBonusType ChestType;

        #endregion

        public ChestOpenedMessage(ChestBonusType chestbonusType, bool isFirstTimeOpened)
        {
            IsFirstTimeOpened = isFirstTimeOpened;
            ChestType = chestbonusType;
        }

        public MessageType Type => MessageType.ChestOpened;
    }
}
