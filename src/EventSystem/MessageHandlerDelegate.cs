using Welvalin.EventSystem.Messages;

namespace Welvalin.EventSystem
{
    public delegate bool MessageHandlerDelegate(IMessage message);
}
