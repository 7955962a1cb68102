/*
 * Fires once when the player enters a matching episode. BindListener subscribes to EnterToEpisode
 * messages, the handler compares episode ids and sets IsTriggered, and ToJson/FromJson add
 * EpisodeId to the base trigger's fields.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers {
    public sealed class OpenEpisodeTrigger : Trigger {
        private const string EpisodeIdkey = "EpisodeId";
        /// <summary>
        /// Zero acts as a wildcard: with EpisodeId 0, entering episode 5 still fires the trigger.
        /// </summary>
        public int EpisodeId;

        public OpenEpisodeTrigger() {
            Type = TriggerType.OpenEpisode;
        }

        public override JSONObject ToJson() {
            var jsonObject = base.ToJson();
            jsonObject.AddField(EpisodeIdkey, EpisodeId);
            return jsonObject;
        }

        protected override void FromJson(JSONObject @object) {
            base.FromJson(@object);
            EpisodeId = (int) @object[EpisodeIdkey].i;
        }

        public override void BindListener() {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.EnterToEpisode, HandleOpenEpisodeMessage, ListenerPriority.HighLevel);
        }

        private bool HandleOpenEpisodeMessage(IMessage msg) {
            if (IsTriggered) {
                return false;
            }

            var message = (OpenEpisodeMessage) msg;

            if (message.EpisodeId == EpisodeId || EpisodeId == 0) {
                IsTriggered = true;
                // The IsTriggered setter calls BindListener again, so the listener is removed
                // after the assignment.
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.EnterToEpisode, HandleOpenEpisodeMessage, ListenerPriority.HighLevel);
            }
            return false;            
        }
    }
}
