/*
 * Message of type TutorialEvent carrying a TutorialType behind a private setter; apart from its
 * tag, it is shaped like the tutorial activated and complete messages.
 */
using Welvalin.Tutorial;

namespace Welvalin.EventSystem.Messages.Tutorial
{
    public class TutorialEventMessage : IMessage
    {
        #region Public

        public TutorialEventMessage(TutorialType tutorialType)
        {
            TutorialType = tutorialType;
        }

        #endregion
        
        #region IMessag

        public MessageType Type => MessageType.TutorialEvent;

        public TutorialType TutorialType { get; private set; }

        #endregion
    }
}
