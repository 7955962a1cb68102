/*
 * Message of type LevelComplete carrying a level id, a point total and an IsCheat flag. The flag
 * defaults to false, so callers that omit it produce a normal completion.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public class LevelCompleteMessage : IMessage
    {
        #region Variables

        public LevelCompleteMessage(int levelId, int points, bool isCheat = false)
        {
            LevelId = levelId;
            Points = points;
            IsCheat = isCheat;
        }

        #endregion
        public MessageType Type => MessageType.LevelComplete;

        public int LevelId { get; private set; }
        public int Points { get; private set; }

        public bool IsCheat { get; private set; }
    }
}
