/*
 * Message of type ActionPerformed carrying one UserAction value, fixed at construction because the
 * property setter is private to the class.
 */
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class ActionPerformedMessage : IMessage
    {
        #region Public

        public ActionPerformedMessage(UserAction userAction)
        {
            UserAction = userAction;
        }

        #endregion

        #region IMessage

        public MessageType Type => MessageType.ActionPerformed;

        public UserAction UserAction { get; private set; }

        #endregion
    }
}
