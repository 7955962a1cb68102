/*
 * A blocker on the map whose status moves Disabled, then Damaged, then Working. Each step fires
 * OnStatusChanged, and Working also runs the base build notifications. Building it asks for level
 * statuses to be recalculated. The saved status is found by the Alias of the settings, and the
 * blocker stays Disabled when no entry matches.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class EpisodeBlockerObject : InteractionBaseObject
    {
        public EpisodeBlockerObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }

        /// <summary>
        /// The settings are stored without a cast. A missing EpisodeBlockers list or a missing
        /// matching entry leaves the status Disabled.
        /// </summary>
        public EpisodeBlockerObject(InteractionObjectBaseData episodeBlockerSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = episodeBlockerSettings;
            if (interactionObjectsSaveData.EpisodeBlockers == null)
            {
                return;
            }
            
            var saveData =
                interactionObjectsSaveData.EpisodeBlockers.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (saveData == null)
            {
                return;
            }
            
            Status = saveData.Status;
        }

        /// <summary>
        /// Unlike decorations, farms and marketplaces, finishing this object asks for level
        /// statuses to be recalculated.
        /// </summary>
        public override bool ShouldRecalculateLevelStatusesAfterBuilding { get { return true; } }

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new EpisodeBlockerSaveData(this);
        }
        
        /// <summary>
        /// Only moves from Disabled; other states are ignored without firing OnStatusChanged.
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
        /// Only moves from Damaged, and only then sends the base build message and analytics.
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
