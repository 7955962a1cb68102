namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public class KingBrickHealthChangedMessage : IMessage
    {
        #region Public

        public KingBrickHealthChangedMessage(int health)
        {
            Value = health;
        }

        #endregion

        #region IMessage

        public MessageType Type => MessageType.KingBrickHealthChanged;

        public int Value { get; private set; }

        #endregion
    }
}
