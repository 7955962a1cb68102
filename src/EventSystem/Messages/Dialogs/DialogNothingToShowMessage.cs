/*
 * Message of type DialogNothingToShow that carries no data; receivers react to its type alone.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    public class DialogNothingToShowMessage : IMessage
    {
        #region Public

        public DialogNothingToShowMessage()
        {
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.DialogNothingToShow;

        #endregion
    }
}
