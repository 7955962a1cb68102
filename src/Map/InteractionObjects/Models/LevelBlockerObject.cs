/*
 * A level blocker whose status moves Disabled, then Damaged, then Working. Each step fires
 * OnStatusChanged, and Working also sends the base build notifications. Building it asks for level
 * statuses to be recalculated. The saved status is taken from the entry whose Alias matches the
 * settings; otherwise the blocker stays Disabled.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class LevelBlockerObject : InteractionBaseObject
    {
        public LevelBlockerObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }
        
        /// <summary>
        /// The cast to LevelBlockerData throws for other settings types. A missing list or a
        /// missing matching entry keeps the status Disabled.
        /// </summary>
        public LevelBlockerObject(InteractionObjectBaseData levelBlockerSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = (LevelBlockerData) levelBlockerSettings;
            if (interactionObjectsSaveData.LevelBlockers == null)
            {
                return;
            }
            
            var saveData =
                interactionObjectsSaveData.LevelBlockers.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (saveData == null)
            {
                return;
            }
            
            Status = saveData.Status;
        }

        /// <summary>
        /// Finishing a level blocker asks for level statuses to be recalculated.
        /// </summary>
        public override bool ShouldRecalculateLevelStatusesAfterBuilding { get { return true; } }
        
        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new LevelBlockerSaveData(this);
        }
        
        /// <summary>
        /// Only moves from Disabled; a repeat call or any other state leaves the status unchanged
        /// and silent.
        /// </summary>
        public override void SetDamaged()
        {
            if (Status != InteractionObjectStatus.Disabled)
            {
                return;
            }
            Status = InteractionObjectStatus.Damaged;
            OnStatusChanged(Status);
        }

        /// <summary>
        /// Only moves from Damaged. The base notifications follow the status change, so they are
        /// sent once per repair.
        /// </summary>
        public override void SetWorking()
        {
            if (Status != InteractionObjectStatus.Damaged)
            {
                return;
            }
            Status = InteractionObjectStatus.Working;
            OnStatusChanged(Status);
            
            base.SetWorking();
        }
    }
}
