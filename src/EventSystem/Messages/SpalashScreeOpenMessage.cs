/*
 * Message of type SpalashScreeOpen that carries no data; its empty constructor sets nothing, so
 * only the type matters.
 */
namespace Welvalin.EventSystem.Messages
{
    public class SpalashScreeOpenMessage : IMessage
    {
        #region IMessage interface

        public SpalashScreeOpenMessage()
        {
        }

        #endregion

        #region IMessage interface
        public MessageType Type => MessageType.SpalashScreeOpen;

        #endregion
    }
}
