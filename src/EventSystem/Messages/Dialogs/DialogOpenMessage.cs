/*
 * Internal message of type DialogOpen carrying a dialog id; because it is internal, only code in
 * the same assembly can construct it.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    internal class DialogOpenMessage : IMessage
    {
        #region Public

        public DialogOpenMessage(int dialogId)
        {
            DialogId = dialogId;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.DialogOpen;

        public int DialogId { get; private set; }

        #endregion
    }
}
