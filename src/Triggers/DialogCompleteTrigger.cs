/*
 * Fires when the dialog with the configured id completes, either from a DialogCompleteMessage or,
 * on load, from the dialog's own completion state.
 */
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public sealed class DialogCompleteTrigger : Trigger
    {
        private const string DialogIdKey = "DialogId";
        public int DialogId;

        public DialogCompleteTrigger()
        {
            Type = TriggerType.DialogComplete;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json.AddField(DialogIdKey, DialogId);
            return json;
        }

        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            DialogId = (int)@object[DialogIdKey].i;
        }

        public override void BindListener()
        {
            if (IsTriggered) return;
            MessagingSystem.Instance.AddListener(MessageType.DialogComplete, HandleMessage, ListenerPriority.HighLevel);
        }

        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            // A true saved state wins; otherwise the dialog's IsComplete decides, and an unknown
            // dialog id keeps the saved state.
            var dialog = DialogsController.Instance.FindDialogById(DialogId);
            if (dialog == null)
            {
                return triggerStateFromSave;
            }
            return triggerStateFromSave || dialog.IsComplete;
        }

        private bool HandleMessage(IMessage msg)
        {
            if (IsTriggered) return false;
            var message = (DialogCompleteMessage)msg;
            // Messages for other dialogs are ignored and leave the listener bound.
            if(message.DialogId != DialogId)
            {
                return false;
            }
            IsTriggered = true;
            MessagingSystem.Instance.RemoveListener(MessageType.DialogComplete, HandleMessage, ListenerPriority.HighLevel);
            // Returns false whether or not the message matched.
            return false;
        }
    }
}
