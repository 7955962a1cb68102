/*
 * Message whose Type is RewardedAdvWatched and which carries no data; listeners react to the tag
 * alone.
 */
namespace Welvalin.EventSystem.Messages
{
    public class RewardedVideoWatchedMessage : IMessage
    {
        public RewardedVideoWatchedMessage()
        {
        }

        public MessageType Type => MessageType.RewardedAdvWatched;
    }
}
