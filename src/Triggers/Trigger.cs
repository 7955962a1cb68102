/*
 * Base for save-backed triggers that flip once from untriggered to triggered. Subclasses subscribe
 * in BindListener, set IsTriggered when a matching message arrives, and extend ToJson/FromJson
 * with their own keys. TriggerFromJson reads the Category key to pick the subclass before
 * delegating to its FromJson. Assigning IsTriggered re-binds the listener and, when the value is
 * true, queues a TriggerActivetedMessage; the load paths write _isTriggered directly and so do
 * neither.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers {
    public abstract class Trigger {
        private const string CategoryKey = "Category";
        private const string IsTriggeredKey = "IsTriggered";
        private const string IsResetableTriggerKey = "IsResetableTrigger";

        public TriggerType Type;
        public bool IsResetableTrigger;
        
        protected bool _isTriggered;

        /// <summary>
        /// Writes the field rather than the property, so loading neither binds a listener nor
        /// queues an activation message. Subclass overrides of GetRealIsTiggered(false) can still
        /// turn a saved false into true.
        /// </summary>
        public void SetTriggerStateFromSave(bool b) {
            _isTriggered = b || GetRealIsTiggered(false);
        }

        public bool IsTriggered { 
            get { return _isTriggered; }
            // Every assignment, true or false, calls BindListener, which in each subclass shown
            // adds that subclass's listener.
            protected set
            {            
                _isTriggered = value;
                BindListener();
                if (_isTriggered) {
                    MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TriggerActivetedMessage(this));
                }
            }   
        }

        public abstract void BindListener();

        #region Serialization
        public virtual JSONObject ToJson() {
            var jsonObject = new JSONObject();
            jsonObject.AddField(CategoryKey, (int) Type);
            // Resettable triggers are always saved as not triggered: a resettable trigger that has
            // fired writes false, so it starts over after reload.
            jsonObject.AddField(IsTriggeredKey, !IsResetableTrigger && _isTriggered);
            jsonObject.AddField(IsResetableTriggerKey, IsResetableTrigger);
            return jsonObject;
        }

        protected virtual void FromJson(JSONObject @object) {
            Type = (TriggerType) (int) @object[CategoryKey].i;
            _isTriggered = @object[IsTriggeredKey].b;
            // The key is optional. When it is absent, IsResetableTrigger keeps its current value,
            // which is false on a freshly constructed trigger.
            if (@object.HasField(IsResetableTriggerKey))
            {
                IsResetableTrigger = @object[IsResetableTriggerKey].b;
            }
        }

        public static Trigger TriggerFromJson(JSONObject @object) {
            var type = (TriggerType) (int) @object[CategoryKey].i;
            Trigger result;
            switch (type) {
                case TriggerType.BallProduced:
                    result = new BallProducedTrigger();
                    break;
                case TriggerType.LevelUnlocked:
                    result = new LevelUnlockedTrigger();
                    break;
                case TriggerType.LevelCompleted:
                    result = new LevelCompletedTrigger();
                    break;
                case TriggerType.QuestStarting:
                    result = new QuestStartedTrigger();
                    break;
                case TriggerType.QuestCompleted:
                    result = new QuestCompletedTrigger();
                    break;
                case TriggerType.OpenEpisode:
                    result = new OpenEpisodeTrigger();
                    break;
                case TriggerType.EnterToLevel:
                    result = new EnterToLevelTrigger();
                    break;
                case TriggerType.AllInteractionObjectsConsumedForQuestsCollected:
                    result = new AllInteractionObjectsConsumedForCollectedTrigger();
                    break;
                case TriggerType.InteractionObjectBuilded:
                    result = new InteractionObjectBuildedTrigger();
                    break;
                case TriggerType.SocialNetworkConnected:
                    result = new SocialNetworkConnectedTrigger();
                    break;
                case TriggerType.EnoughConsumableTrigger:
                    result = new EnoughConsumableTrigger();
                    break;
                case TriggerType.TutorActivated:
                    result = new TutorActivatedTrigger();
                    break;
                case TriggerType.DialogComplete:
                    result = new DialogCompleteTrigger();
                    break;
                case TriggerType.TutorialEvent:
                    result = new TutorialEventTrigger();
                    break;
                case TriggerType.False:
                    result = new FalseTrigger();
                    break;
                // Unknown categories fall back to EmptyTrigger, which still runs FromJson on the
                // same object.
                default:
                    result = new EmptyTrigger();
                    break;
            }

            // This also overwrites Type from the Category key and loads the triggered flag without
            // going through the setter.
            result.FromJson(@object);

            return result;
        }
        #endregion
        
        /// <summary>
        /// Copies only the raw triggered flag; no listener binding or message follows.
        /// </summary>
        public void UpdateTrigger(Trigger trigger) {
            _isTriggered = trigger._isTriggered;
        }

        /// <summary>
        /// The default keeps the saved state; subclasses override it to derive the state from live
        /// game data.
        /// </summary>
        public virtual bool GetRealIsTiggered(bool triggerFromSave) {
            return triggerFromSave;
        }
    }
}
