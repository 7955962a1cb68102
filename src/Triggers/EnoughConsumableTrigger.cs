/*
 * Fires when the player holds enough of the consumable needed to repair the interaction object
 * with the configured alias. The object is looked up lazily through the map manager, and its
 * repair price gives the consumable type and count. On load the saved player data is checked
 * against that price, and at runtime each ConsumableCountChanged message is compared with it.
 */
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Save.Controllers;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class EnoughConsumableTrigger : Trigger
    {
        private const string ObjectAliasKey = "ObjectAlias";
        public InteractionObjectAlias ObjectAlias;

        public EnoughConsumableTrigger()
        {
            Type = TriggerType.EnoughConsumableTrigger;
        }

        /// <summary>
        /// Cache for the alias lookup; a null result is not cached, so the lookup repeats until the
        /// object exists.
        /// </summary>
        private InteractionBaseObject _interactionObject;

        private InteractionBaseObject InteractionObject
        {
            get
            {
                return _interactionObject ?? (_interactionObject = Game.MapManager.GetInteractionObjectByAlias(ObjectAlias));
            }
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
        
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            // Reads the player's repair consumables from a fresh load of the player save.
            var playerData = new PlayerSaveController().Load();
            var neededConsumableType = InteractionObject?.Settings.RepairPrice.Consumable.Consumable;
            var needCount = InteractionObject?.Settings.RepairPrice.Consumable.Count;
            var currentCount = playerData.RepairConsumables.FirstOrDefault(x => x.Consumable == neededConsumableType);

            // With no stored entry for the consumable, only the saved state counts.
            if (currentCount == null)
            {
                return triggerStateFromSave;
            }
            // Example: with a price of 5, holding 7 gives true; holding 3 gives the saved state.
            return triggerStateFromSave || InteractionObject != null && 
                                        needCount <= currentCount.Count;
        }

        public override void BindListener()
        {
            MessagingSystem.Instance.AddListener(MessageType.ConsumableCountChanged,
                HandleConsumableCountChangedMessage, ListenerPriority.HighLevel);
        }

        private bool HandleConsumableCountChangedMessage(IMessage msg)
        {
            if (IsTriggered) return false;
            var message = (ConsumableCountChangedMessage) msg;

            if (message.Consumable != InteractionObject?.Settings.RepairPrice.Consumable.Consumable) return false;

            // Fires at the required amount or above: with a price of 10, a count of 10 fires and a
            // count of 9 does not.
            if (message.Count >= InteractionObject.Settings.RepairPrice.Consumable.Count)
            {
                IsTriggered = true;
                MessagingSystem.Instance.RemoveListener(MessageType.ConsumableCountChanged,
                    HandleConsumableCountChangedMessage, ListenerPriority.HighLevel);
            }

            return false;
        }
    }
}
