/*
 * Models an obelisk whose status moves one way, Disabled to Damaged to Working, restored from save
 * data on construction and written back through ObeliskSaveData.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class ObeliskObject : InteractionBaseObject
    {
        public override bool ShouldRecalculateLevelStatusesAfterBuilding => false;

        public ObeliskObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }

        /// <summary>
        /// The cast throws if the settings are of another type; with no obelisk list or no entry
        /// matching the Alias, the status stays Disabled.
        /// </summary>
        public ObeliskObject(InteractionObjectBaseData obeliskSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = (ObeliskObjectData) obeliskSettings;
            if (interactionObjectsSaveData.Obelisks == null) return;
            var save = interactionObjectsSaveData.Obelisks.FirstOrDefault(o => o.Alias == Settings.Alias);
            if (save == null) return;
            Status = save.Status;
        }

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new ObeliskSaveData(this);
        }

        public ObeliskObjectData GetSettings()
        {
            return (ObeliskObjectData) Settings;
        }

        public override void SetDamaged()
        {
            // Only from Disabled, so repeated calls raise no event.
            if (Status != InteractionObjectStatus.Disabled) return;
            Status = InteractionObjectStatus.Damaged;
            OnStatusChanged.Invoke(Status);
        }

        public override void SetWorking()
        {
            // Only from Damaged; the event fires before the base SetWorking runs.
            if (Status != InteractionObjectStatus.Damaged) return;
            Status = InteractionObjectStatus.Working;
            OnStatusChanged.Invoke(Status);
            base.SetWorking();
        }
    }
}
