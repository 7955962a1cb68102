/*
 * Trigger of type None that counts as already fired: it starts triggered and binds no listener.
 */
namespace Welvalin.Triggers
{
    public class EmptyTrigger : Trigger
    {
        public EmptyTrigger()
        {
            _isTriggered = true;
            Type = TriggerType.None;
        }

        public override void BindListener()
        {
        }

        public override bool GetRealIsTiggered(bool triggerFromSave)
        {
            return true;
        }
    }
}
