/*
 * Trigger holding a message type and an integer value; it binds no listener of its own.
 */
using Welvalin.EventSystem.Messages;

namespace Welvalin.Triggers
{
    public class MessageListenerTrigger : Trigger
    {
        public MessageType MessageType;
        public int Value;

        public override void BindListener()
        {
        }
    }
}
