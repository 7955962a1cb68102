/*
 * Message whose Type is UpgradeHouse, carrying two integers in constructor order, a house id and
 * then a house level, both set only at construction.
 */
namespace Welvalin.EventSystem.Messages
{
    public class UpgrateHouseMessage : IMessage
    {
        #region Public

        public UpgrateHouseMessage(int houseId, int houseLevel)
        {
            HouseId = houseId;
            HouseLevel = houseLevel;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.UpgradeHouse;

        public int HouseId { get; private set; }

        public int HouseLevel { get; private set; }

        #endregion
    }
}
