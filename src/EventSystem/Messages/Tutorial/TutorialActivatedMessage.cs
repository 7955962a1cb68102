/*
 * Message of type TutorialActivated carrying a TutorialType set in the constructor, which
 * listeners for this type read to learn which tutorial it concerns.
 */
using Welvalin.Tutorial;

namespace Welvalin.EventSystem.Messages.Tutorial
{
    public class TutorialActivatedMessage : IMessage
    {
        #region Public

        public TutorialActivatedMessage(TutorialType tutorialType)
        {
            TutorialType = tutorialType;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.TutorialActivated;

        public TutorialType TutorialType { get; private set; }

        #endregion
    }
}
