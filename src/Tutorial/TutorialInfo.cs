/*
 * Holds one tutorial's definition and progress: its id, type, ordered trigger list, a closing
 * trigger and dialog/animation id pairs, read from and written to JSON with the keys declared
 * here. Refresh binds trigger listeners one by one so later triggers listen only after earlier
 * ones have fired, and marks the tutorial complete once every trigger and the close trigger have
 * fired. Saved progress is applied with OverwriteTutorial, which restores trigger states by
 * position and then calls AutoComplete to run the behaviour's after-complete step when the
 * tutorial turns complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Triggers;
using Welvalin.Tutorial.Behaviour;
using Welvalin.Tutorial.Interactable;

namespace Welvalin.Tutorial
{
    public class TutorialInfo
    {
        public const string IdKey = "Id";
        public const string NameKey = "Name";
        public const string TypeKey = "Type";
        public const string TriggersKey = "Triggers";
        public const string DialogItemsKey = "DialogItems";
        public const string DialogCompleteKey = "DialogComplete";
        public const string CloseKey = "Close";

        public int Id;
        public string Name;
        public TutorialType Type;
        /// <summary>
        /// Completion flag, stored under the DialogComplete key in both the full and the progress
        /// JSON.
        /// </summary>
        public bool IsComplete;
        /// <summary>
        /// Order matters: Refresh binds them in sequence and OverwriteTutorial matches saved states
        /// by index.
        /// </summary>
        public readonly List<Trigger> Triggers;
        public Trigger Close;
        public readonly List<DialogValue> Dialogs;

        public TutorialInfo()
        {
            Dialogs = new List<DialogValue>();
            Triggers = new List<Trigger>();
        }
        
        public TutorialInfo(JSONObject @object)
        {
            Triggers = new List<Trigger>();
            Dialogs = new List<DialogValue>();
            FromJson(@object);
        }

        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject();
            jsonObject.AddField(IdKey, Id);
            jsonObject.AddField(NameKey, Name);
            jsonObject.AddField(TypeKey, (int)Type);
            var array = new JSONObject(JSONObject.Type.ARRAY);
            Triggers.ForEach(t => array.Add(t.ToJson()));
            jsonObject.AddField(TriggersKey, array);
            
            array = new JSONObject(JSONObject.Type.ARRAY);
            Dialogs.ForEach(d => array.Add(d.ToJson()));
            jsonObject.AddField(DialogItemsKey, array);
            
            jsonObject.AddField(DialogCompleteKey, IsComplete);
            jsonObject.AddField(CloseKey, Close.ToJson());
            
            return jsonObject;
        }

        private void FromJson(JSONObject @object)
        {
            Id = (int) @object[IdKey].i;
            Name = @object[NameKey].str;
            // The JSON number is read as a long, narrowed to int, then cast to the enum.
            Type = (TutorialType) ((int) @object[TypeKey].i);
            @object[TriggersKey].list.ForEach(j =>
            {
                Triggers.Add(Trigger.TriggerFromJson(j));
            });
            @object[DialogItemsKey].list.ForEach(j =>
            {
                var dialogValue = DialogValue.FromJson(j);
                Dialogs.Add(dialogValue);
            });

			IsComplete = @object[DialogCompleteKey].b;
            Close = Trigger.TriggerFromJson(@object[CloseKey]);
        }

        /// <summary>
        /// Writes only the changing part (Id, trigger states, completion flag and close trigger),
        /// which OverwriteProgress later matches by Id.
        /// </summary>
        public JSONObject ProgressToJson()
        {
            var jsonObject = new JSONObject();
            jsonObject.AddField(IdKey, Id);
            
            var array = new JSONObject(JSONObject.Type.ARRAY);
            Triggers.ForEach(t => array.Add(t.ToJson()));
            jsonObject.AddField(TriggersKey, array);

            jsonObject.AddField(DialogCompleteKey, IsComplete);
            jsonObject.AddField(CloseKey, Close.ToJson());
            
            return jsonObject;
        }

        public void OverwriteTutorial(JSONObject info)
        {
            // The saved completion flag is taken as is; when it is already true the AutoComplete
            // call below returns without running OnAfterComplete.
            IsComplete = info[DialogCompleteKey].b;
            
            for (var i = 0; i < Triggers.Count; i++)
            {
                // A saved list shorter than Triggers leaves the remaining triggers unchanged.
                if(info[TriggersKey].list.ElementAtOrDefault(i) == null) continue;
                
                var type = (TriggerType)info[TriggersKey].list[i]["Category"].i;
                // A state is restored only when the saved Category equals the trigger's type at
                // the same index, e.g. saved categories [A, B] against current types [A, C]
                // restore only index 0.
                if (Triggers[i].Type == type)
                {
                    Triggers[i].SetTriggerStateFromSave(info[TriggersKey].list[i]["IsTriggered"].b);
                }
            }

            var closeTriggerType = (TriggerType) info[CloseKey]["Category"].i;
            
            if (Close.Type == closeTriggerType)
            {
                Close.SetTriggerStateFromSave(info[CloseKey]["IsTriggered"].b);
            }
        
            AutoComplete();
        }
        
        /// <summary>
        /// Clears every trigger and the close trigger; used for tutorials that have no saved entry.
        /// </summary>
        public void UpdateTriggers()
        {
            foreach (var trigger in Triggers)
            {
                trigger.SetTriggerStateFromSave(false);
            }

            Close.SetTriggerStateFromSave(false);
        }

        /// <summary>
        /// Runs OnAfterComplete only when this call moves the tutorial from incomplete to complete;
        /// a tutorial already complete is left alone.
        /// </summary>
        public void AutoComplete()
        {
            if (IsComplete) return;

            Refresh();

            if (!IsComplete) return;
            
            // A fresh behaviour instance from the controller; an unsupported Type throws there.
            var tutorial = TutorialController.Instance.GetBehaviour(Type);
            tutorial.OnAfterComplete(this);
        }

        public void Refresh()
        {
            if (IsComplete) return;

            // Binds triggers in order and stops after the first one not yet fired, so with A fired
            // and B and C not, A and B are bound and C is not.
            foreach (var trigger in Triggers)
            {
                trigger.BindListener();

                if (!trigger.IsTriggered)
                {
                    break;
                }
            }

            // The close trigger is bound on every refresh, independent of how far the trigger
            // chain has progressed.
            Close.BindListener();

            // Completion needs all triggers fired plus the close trigger; the close trigger alone
            // is not enough.
            if (IsNeedToActivate() && Close.IsTriggered)
            {
                IsComplete = true;
            }
        }

        public bool IsNeedToActivate()
        {
            // With an empty Triggers list All is true, so an incomplete tutorial without triggers
            // counts as ready at once.
            return !IsComplete && Triggers.All(t => t.IsTriggered);
        }
        
        [Serializable]
        public class DialogValue
        {
            private const string DialogIdKey = "DialogId";
            private const string AnimationIdKey = "AnimationId";
            
            public int DialogId;
            public int AnimationId;

            public static DialogValue FromJson(JSONObject jsonObject)
            {
                return new DialogValue
                {
                    AnimationId = (int) jsonObject[AnimationIdKey].i,
                    DialogId = (int) jsonObject[DialogIdKey].i
                };
            }

            public JSONObject ToJson()
            {
                var result = new JSONObject();
                result.AddField(DialogIdKey, DialogId);
                result.AddField(AnimationIdKey, AnimationId);
                return result;
            }
        }
    }
}
