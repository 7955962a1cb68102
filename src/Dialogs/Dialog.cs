/*
 * Holds one dialog's identity, its ordered activation triggers, its lines and a close trigger, and
 * reads and writes them as JSONObject. Refresh binds the listeners for the triggers up to the
 * first one not yet fired, and marks the dialog complete once it is due or shown and the close
 * trigger has fired. ProgressToJson and OverwriteProgress save and restore trigger states on top
 * of a definition built with the JSONObject constructor. Close must be set before Refresh, ToJson,
 * ProgressToJson or OverwriteProgress run, and the parameterless constructor leaves it null.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem.Messages;
using Welvalin.Triggers;

namespace Welvalin.Dialogs
{
    public class Dialog
    {
        public const string IdKey = "Id";
        public const string NameKey = "Name";
        public const string TriggersKey = "Triggers";
        public const string DialogItemsKey = "DialogItems";
        public const string DialogCompleteKey = "DialogComplete";
        public const string CloseKey = "Close";

        public int Id;
        public string Name;
        public readonly List<Trigger> Triggers;
        public readonly List<DialogItem> DialogItems;
        public bool IsShowed;
        public bool IsComplete;
        public Trigger Close;
        public MessageType ActivationType;

        public Dialog()
        {
            Triggers = new List<Trigger>();
            DialogItems = new List<DialogItem>();
        }

        public Dialog(JSONObject @object)
        {
            Triggers = new List<Trigger>();
            DialogItems = new List<DialogItem>();
            FromJson(@object);
        }

        public bool IsNeedToShow()
        {
            // A dialog is due only when it is neither complete nor already shown, and every
            // trigger has fired. An empty trigger list counts as all fired.
            if (IsComplete || IsShowed) return false;
            return Triggers.All(t => t.IsTriggered);
        }

        public void Refresh()
        {
            if (IsComplete) return;
            // Listeners are bound in order up to and including the first trigger that has not
            // fired. For example, with states [fired, not, not], only the first two are bound, so
            // triggers take effect one after another.
            foreach (Trigger t in Triggers)
            {
                t.BindListener();
                if (!t.IsTriggered) break;
            }

            Close.BindListener();

            // An IsShowed dialog completes on the close trigger even though IsNeedToShow now
            // returns false for it.
            if (IsNeedToShow() ||
                IsShowed)
            {
                if (Close.IsTriggered)
                {
                    IsComplete = true;
                }
            }
        }

        public JSONObject ToJson()
        {
            JSONObject data = new JSONObject();
            data.AddField(IdKey, Id);
            data.AddField(NameKey, Name);
            JSONObject arr = new JSONObject(JSONObject.Type.ARRAY);
            Triggers.ForEach(t => arr.Add(t.ToJson()));
            data.AddField(TriggersKey, arr);
            arr = new JSONObject(JSONObject.Type.ARRAY);
            DialogItems.ForEach(d => arr.Add(d.ToJson()));
            data.AddField(DialogItemsKey, arr);
            data.AddField(DialogCompleteKey, IsComplete);
            data.AddField(CloseKey, Close.ToJson());

            return data;
        }

        /// <summary>
        /// Writes the same fields as ToJson except Name and DialogItems, because only trigger
        /// states and completion change at runtime. IsShowed is not saved by either method.
        /// </summary>
        public JSONObject ProgressToJson()
        {
            JSONObject data = new JSONObject();
            data.AddField(IdKey, Id);
            JSONObject arr = new JSONObject(JSONObject.Type.ARRAY);
            Triggers.ForEach(t => arr.Add(t.ToJson()));
            data.AddField(TriggersKey, arr);
            data.AddField(DialogCompleteKey, IsComplete);
            data.AddField(CloseKey, Close.ToJson());

            return data;
        }

        public void OverwriteProgress(JSONObject @object)
        {
            // Saved trigger states are matched by position and applied only when the type at that
            // position agrees. For example, a save with three triggers loaded into a dialog with
            // two skips the third, because ElementAtOrDefault returns null.
            for (int i = 0; i < @object[TriggersKey].list.Count; i++)
            {
                TriggerType triggerType = (TriggerType)(int)@object[TriggersKey].list[i]["Category"].i;
                if (Triggers.ElementAtOrDefault(i) != null && Triggers[i].Type == triggerType)
                {
                    Triggers[i].SetTriggerStateFromSave(Trigger.TriggerFromJson(@object[TriggersKey].list[i]).IsTriggered);
                }
            }

            IsComplete = @object[DialogCompleteKey].b;

            TriggerType closeType = (TriggerType)(int)@object[CloseKey]["Category"].i;
            if (Close.Type == closeType)
            {
                Close.SetTriggerStateFromSave(Trigger.TriggerFromJson(@object[CloseKey]).IsTriggered);
            }

            Refresh();

            // A save can hold a fired close trigger with the dialog still incomplete. In that case
            // the dialog is completed if all its triggers have fired.
            if (Close.IsTriggered)
            {
                if (Triggers.All(x => x.IsTriggered) && !IsComplete)
                {
                    IsComplete = true;
                }
            }
        }

        /// <summary>
        /// Clears every saved trigger state, including the close trigger, and then rebinds the
        /// listeners from the start through Refresh.
        /// </summary>
        public void UpdateNewTriggers()
        {
            foreach (var trigger in Triggers)
            {
                trigger.SetTriggerStateFromSave(false);
            }

            Close.SetTriggerStateFromSave(false);
            Refresh();
        }

        public void AutoComplete()
        {
            if (IsComplete || !Close.IsTriggered) return;
            IsComplete = true;
        }

        /// <summary>
        /// Every key read here must be present in the JSON. Close is built last, from the Close
        /// entry.
        /// </summary>
        private void FromJson(JSONObject @object)
        {
            Id = (int)@object[IdKey].i;
            Name = @object[NameKey].str;
            @object[TriggersKey].list.ForEach(j => Triggers.Add(Trigger.TriggerFromJson(j)));
            @object[DialogItemsKey].list.ForEach(j =>
            {
                DialogItem item = new DialogItem(j);
                DialogItems.Add(item);
            });
            IsComplete = @object[DialogCompleteKey].b;
            Close = Trigger.TriggerFromJson(@object[CloseKey]);
        }
    }
}
