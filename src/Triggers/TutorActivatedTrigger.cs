/*
 * Fires once when a TutorialActivated message names the configured tutorial. At load time it also
 * counts as triggered if that tutorial is already complete. The tutorial type is saved under the
 * TutorialStep key.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.EventSystem.Messages.Tutorial;

namespace Welvalin.Triggers
{
    public class TutorActivatedTrigger : Trigger
    {
        /// <summary>
        /// The key name differs from the field name; ToJson and FromJson must both keep using it
        /// for saved data to load.
        /// </summary>
        private const string TutorialStepKey = "TutorialStep";
        public TutorialType TutorialType;
        
        public TutorActivatedTrigger()
        {
            Type = TriggerType.TutorActivated;
        }
        
        public override void BindListener()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.TutorialActivated, HandleTutorActivatedMessage, ListenerPriority.HighLevel);
        }

        public override JSONObject ToJson() {
            var jsonObject = base.ToJson();
            jsonObject.AddField(TutorialStepKey, (int)TutorialType);
            return jsonObject;
        }

        protected override void FromJson(JSONObject @object) {
            base.FromJson(@object);
            TutorialType = (TutorialType) (int) @object[TutorialStepKey].i;
        }
        
        /// <summary>
        /// The result equals tutInfo.IsComplete || triggerStateFromSave, so a completed tutorial
        /// turns a saved false into true. A tutorial type the controller cannot find returns the
        /// saved state unchanged.
        /// </summary>
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            var tutInfo = MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType);
            if (tutInfo == null) {
                return triggerStateFromSave;
            }

            var isTutorialComplete = tutInfo.IsComplete;

            return isTutorialComplete && !triggerStateFromSave ? true : triggerStateFromSave;
        }

        private bool HandleTutorActivatedMessage(IMessage msg) {
            if (IsTriggered) {
                return false;
            }

            var message = (TutorialActivatedMessage) msg;

            // A different tutorial leaves the listener bound for later activations.
            if (message.TutorialType != TutorialType)
            {
                return false;
            }

            // The assignment comes first: the setter re-binds the listener, and the removal then
            // drops it.
            IsTriggered = true;
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.TutorialActivated, HandleTutorActivatedMessage,
                ListenerPriority.HighLevel);

            return false;
        }
    }
}
