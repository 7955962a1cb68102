/*
 * Fires when the configured social network gets connected. This happens either live, through
 * SocialNetworkConnected messages, or at load time, when GetRealIsTiggered finds Facebook already
 * connected in local data. Serialization stores the network type as an integer.
 */
using Welvalin.App.Server.Managers;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class SocialNetworkConnectedTrigger : Trigger
    {
        private const string SocialNetworkKey = "SocialNetwork";
        public Enums.SocialNetworkType SocialNetwork;

        public SocialNetworkConnectedTrigger()
        {
            Type = TriggerType.SocialNetworkConnected;
        }

        #region Serialization
        public override JSONObject ToJson() {
            var jsonObject = base.ToJson();
            jsonObject.AddField(SocialNetworkKey, (int) SocialNetwork);
            return jsonObject;
        }

        protected override void FromJson(JSONObject @object) {
            base.FromJson(@object);
            SocialNetwork = (Enums.SocialNetworkType) (int) @object[SocialNetworkKey].i;
        }
        #endregion
        
        public override void BindListener()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.SocialNetworkConnected, HandleSocialNetworkConnected, ListenerPriority.HighLevel);
        }

        /// <summary>
        /// Load-time state can be raised but never lowered. For Facebook the result equals
        /// isFbConnected || triggerStateFromSave, so a saved false with an active connection yields
        /// true. Other networks return the saved value unchanged.
        /// </summary>
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            switch (SocialNetwork) {
                case Enums.SocialNetworkType.Facebook:
                    var isFbConnected = MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsFbConnected();
                    return isFbConnected && !triggerStateFromSave ? true : triggerStateFromSave;
            }
            return triggerStateFromSave;
        }

        private bool HandleSocialNetworkConnected(IMessage message)
        {
            if (IsTriggered) {
                return false;
            }

            var szmessage = (SocialNetworkConnectedMessage) message;

            // Messages for a different network are ignored and keep the listener bound.
            if (szmessage.SocialNetwork == SocialNetwork) {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.SocialNetworkConnected, HandleSocialNetworkConnected, ListenerPriority.HighLevel);
            }

            // Returns false on every path, including after firing.
            return false;
        }
    }
}
