/*
 * Message of type TutorialComplete with the same TutorialType payload as the activation message;
 * its separate type tag routes it to its own listeners.
 */
using Welvalin.Tutorial;

namespace Welvalin.EventSystem.Messages.Tutorial
{
    public class TutorialCompleteMessage : IMessage
    {
        #region Public

        public TutorialCompleteMessage(TutorialType tutorialType)
        {
            TutorialType = tutorialType;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.TutorialComplete;

        public TutorialType TutorialType { get; private set; }

        #endregion
    }
}
