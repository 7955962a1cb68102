/*
 * Message whose Type is AchievmentComplete and which carries a BaseAchievment reference; the
 * property's setter is private, so only the constructor sets it.
 */
using Welvalin.App.Achievments;

namespace Welvalin.EventSystem.Messages
{
    public class AchievmentCompleteMessage : IMessage
    {
        #region Public

        public AchievmentCompleteMessage(BaseAchievment achievment)
        {
            Achievment = achievment;
        }

        #endregion

        #region IMessage

        public MessageType Type => MessageType.AchievmentComplete;

        public BaseAchievment Achievment { get; private set; }

        #endregion
    }
}
