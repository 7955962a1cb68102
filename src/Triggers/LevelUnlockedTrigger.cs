using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Houses.Enums;
using Welvalin.Shared.Scripts;

namespace Welvalin.Triggers
{
    public class LevelUnlockedTrigger : Trigger
    {
        private const string LevelIdKey = "LevelId";
        public int LevelId;

        public LevelUnlockedTrigger()
        {
            Type = TriggerType.LevelUnlocked;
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
            MessagingSystem.Instance.AddListener(MessageType.LevelUnlock,
                HandleLevelUnlockMessage, ListenerPriority.HighLevel);
        }

        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            var status = Game.MapManager.GetHouseById(LevelId).Status;
            return triggerStateFromSave || status == HouseStatus.Current || status == HouseStatus.Opened;
        }

        private bool HandleLevelUnlockMessage(IMessage msg)
        {
            if (IsTriggered) return false;
            var message = (LevelUnlockMessage) msg;

            if (message.LevelId == LevelId)
            {
                IsTriggered = true;
                MessagingSystem.Instance.RemoveListener(MessageType.LevelUnlock,
                    HandleLevelUnlockMessage, ListenerPriority.HighLevel);
            }
            return false;
        }
    }
}
