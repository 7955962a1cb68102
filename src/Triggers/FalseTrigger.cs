/*
 * Trigger of type False that never fires: it binds no listener and reports false even when the
 * saved state is true.
 */
namespace Welvalin.Triggers
{
    public class FalseTrigger : Trigger
    {
        public FalseTrigger()
        {
            _isTriggered = false;
            Type = TriggerType.False;
        }

        public override void BindListener()
        {
        }
        
        public override bool GetRealIsTiggered(bool triggerFromSave)
        {
            return false;
        }
    }
}
