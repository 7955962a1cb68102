/*
 * A map decoration whose status moves one way only: Disabled, then Damaged, then Working. Each
 * step fires OnStatusChanged, and reaching Working also runs the base build notifications. The
 * constructor restores the status from the saved entry whose Alias matches the settings; without
 * one, the decoration stays Disabled.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;


namespace Welvalin.Map.InteractionObjects.Models
{
    public class DecorationObject : InteractionBaseObject
    {
        public DecorationObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }

        /// <summary>
        /// The cast to DecorationObjectData throws if the settings are of another type. A missing
        /// save list or a missing matching entry leaves the default Disabled status.
        /// </summary>
        public DecorationObject(InteractionObjectBaseData decorationSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = (DecorationObjectData)decorationSettings;
            if (interactionObjectsSaveData.DecorationObjects == null)
            {
                return;
            }
            
            var saveData =
                interactionObjectsSaveData.DecorationObjects.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (saveData == null)
            {
                return;
            }
            
            Status = saveData.Status;
        }

        /// <summary>
        /// Building a decoration does not ask for level statuses to be recalculated.
        /// </summary>
        public override bool ShouldRecalculateLevelStatusesAfterBuilding { get { return false; } }

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new DecorationObjectSaveData(this);
        }
        
        /// <summary>
        /// Only moves from Disabled; in any other state the call is ignored and no event fires.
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
        /// Only moves from Damaged. base.SetWorking runs after the status change, so the build
        /// message and the analytics report go out only on a real transition.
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
