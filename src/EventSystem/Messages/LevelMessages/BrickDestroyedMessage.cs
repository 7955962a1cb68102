/*
 * Sealed message of type BrickDestroyed carrying a BrickCategory set once by the constructor.
 * Because the class is sealed, it cannot be subclassed to add further data.
 */
using Welvalin.Bricks;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public sealed class BrickDestroyedMessage : IMessage
    {
        #region Public

        public BrickDestroyedMessage(BrickCategory brickCategory)
        {
            BrickCategory = brickCategory;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.BrickDestroyed;

        public BrickCategory BrickCategory { get; private set; }

        #endregion
    }
}
