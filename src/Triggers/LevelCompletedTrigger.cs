/*
 * Fires when the level with the configured id is completed, either from a LevelCompleteMessage or,
 * on load, from the house with that id already being opened. The id is saved in its JSON, and the
 * listener is removed once the trigger fires.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Houses.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class LevelCompletedTrigger : Trigger
    {
        private const string LevelIdKey = "LevelId";
        public int LevelId;

        public LevelCompletedTrigger()
        {
            Type = TriggerType.LevelCompleted;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json.AddField(LevelIdKey, LevelId);
            return json;
        }

        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            LevelId = (int) @object[LevelIdKey].i;
        }

        public override void BindListener()
        {
            MessagingSystem.Instance.AddListener(MessageType.LevelComplete,
                HandleLevelCompleteMessage, ListenerPriority.HighLevel);
        }

        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            // Level ids are looked up as house ids, and an opened house counts as a completed
            // level.
            var isAlreadyComplete = Game.MapManager.GetHouseById(LevelId).Status == HouseStatus.Opened;
            // Equivalent to isAlreadyComplete || triggerStateFromSave: a true saved state gives
            // true, and a false one gives the house's opened state.
            return (isAlreadyComplete && !triggerStateFromSave) || triggerStateFromSave;
        }
        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            if (IsTriggered) return false;
            var message = (LevelCompleteMessage) msg;

            // Other level ids leave it listening.
            if (message.LevelId == LevelId)
            {
                IsTriggered = true;
                MessagingSystem.Instance.RemoveListener(MessageType.LevelComplete,
                    HandleLevelCompleteMessage, ListenerPriority.HighLevel);
            }
            return false;
        }
    }
}
