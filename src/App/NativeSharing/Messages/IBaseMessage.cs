namespace Welvalin.App.NativeSharing.Messages
{
    public interface IBaseMessage
    {
        MessageType MessageType { get; }

        string BuildMessage();
    }
}
