/*
 * Message of type RewardTakenFromLevelComplete that carries no data; only its type tag has
 * meaning.
 */
namespace Welvalin.EventSystem.Messages
{
    public class RewardTakenFromLevelComplete : IMessage
    {
        public RewardTakenFromLevelComplete()
        {
        }

        public MessageType Type => MessageType.RewardTakenFromLevelComplete;
    }
}
