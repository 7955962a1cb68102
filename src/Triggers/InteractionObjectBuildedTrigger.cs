/*
 * Fires when the interaction object with the configured alias is built, either from an
 * InteractiveObjectBuilded message or, on load, from whether that object is already working. The
 * alias is saved as an int in its JSON, and the listener is removed once the trigger fires.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class InteractionObjectBuildedTrigger : Trigger
    {
        private const string ObjectAliasKey = "ObjectAlias";

        public InteractionObjectAlias ObjectAlias;

        public InteractionObjectBuildedTrigger()
        {
            Type = TriggerType.InteractionObjectBuilded;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json.AddField(ObjectAliasKey, (int) ObjectAlias);
            return json;
        }

        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            ObjectAlias = (InteractionObjectAlias) (int) @object[ObjectAliasKey].i;
        }

        public override void BindListener()
        {
            MessagingSystem.Instance.AddListener(MessageType.InteractiveObjectBuilded,
                HandleInteractiveObjectBuilded, ListenerPriority.HighLevel);
        }

        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            // A true saved state wins; otherwise the object's IsWorking decides, and an alias with
            // no object keeps the saved state.
            var intObject = Game.MapManager.GetInteractionObjectByAlias(ObjectAlias);
            
            if (intObject == null)
            {
                return triggerStateFromSave;
            }
            return triggerStateFromSave || intObject.IsWorking();
        }
        
        private bool HandleInteractiveObjectBuilded(IMessage message)
        {
            if (IsTriggered) return false;
            var msg = (InteractiveObjectBuildedMessage) message;

            // Messages for other aliases are ignored and leave the listener bound.
            if (msg.ObjectAlias == ObjectAlias)
            {
                IsTriggered = true;
                MessagingSystem.Instance.RemoveListener(MessageType.InteractiveObjectBuilded,
                    HandleInteractiveObjectBuilded, ListenerPriority.HighLevel);
            }
            // Returns false in every case.
            return false;
        }
    }
}
