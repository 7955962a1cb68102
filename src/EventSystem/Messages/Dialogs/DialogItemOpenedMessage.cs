/*
 * Message of type DialogItemOpened carrying a dialog text key string, stored exactly as passed to
 * the constructor, null included.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    public class DialogItemOpenedMessage : IMessage
    {
        public DialogItemOpenedMessage(string dialogTextKey)
        {
            DialogTextKey = dialogTextKey;
        }

        #region IMessage

        public MessageType Type => MessageType.DialogItemOpened;

        public string DialogTextKey { get; private set; }

        #endregion
    }
}
