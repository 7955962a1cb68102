namespace Welvalin.EventSystem.Messages
{
    public interface IMessage
    {
        MessageType Type { get; }
    }
}
