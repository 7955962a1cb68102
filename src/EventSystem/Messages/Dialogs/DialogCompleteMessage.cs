/*
 * Message of type DialogComplete that carries the integer id of a dialog, set only by the
 * constructor.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    public class DialogCompleteMessage : IMessage
    {
        #region Public

        public DialogCompleteMessage(int dialogId)
        {
            DialogId = dialogId;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.DialogComplete;

        public int DialogId { get; private set; }

        #endregion
    }
}
