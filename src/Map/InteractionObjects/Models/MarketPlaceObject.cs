/*
 * A marketplace building with an upgrade Level that starts at 0. Its status moves Disabled, then
 * Damaged, then Working in the same way as the other objects. Level and Status are restored from
 * the save entry matching its Alias. The exchange manager offers positions from levels 0 up to
 * Level of Working marketplaces only.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Map.InteractionObjects.Models
{
    [System.Serializable]
    public class MarketPlaceObject : InteractionBaseObject
    {
        /// <summary>
        /// Zero-based index into GetSettings().Levels.
        /// </summary>
        public int Level;

        public MarketPlaceObject()
        {
            Level = 0;
            Status = InteractionObjectStatus.Disabled;
        }
        
        /// <summary>
        /// The cast to MarketPlaceData throws for other settings types; without a matching save
        /// entry the marketplace stays at Level 0 and Disabled.
        /// </summary>
        public MarketPlaceObject(InteractionObjectBaseData marketPlaceData, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = (MarketPlaceData) marketPlaceData;
            if (interactionObjectsSaveData.MarketPlaces == null)
            {
                return;
            }
            
            var saveData =
                interactionObjectsSaveData.MarketPlaces.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (saveData == null)
            {
                return;
            }

            Level = saveData.Level;
            Status = saveData.Status;
        }
        
        public override bool ShouldRecalculateLevelStatusesAfterBuilding { get { return false; } }

        public MarketPlaceData GetSettings()
        {
            return (MarketPlaceData) Settings;
        }
        
        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new MarketPlaceSaveData(this);
        }
        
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
        /// Only moves from Damaged; once Working, its positions appear in the exchange manager's
        /// lists.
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

        /// <summary>
        /// With 3 levels: Level 1 gives 2 &lt; 3, so true; Level 2 gives 3 &lt; 3, so false.
        /// </summary>
        public bool HasAvailableUpgrade()
        {
            return Level + 1 < GetSettings().Levels.Length;
        }

        /// <summary>
        /// Raises Level by one without consulting HasAvailableUpgrade, so keeping it within Levels
        /// is up to the caller.
        /// </summary>
        public void UpgradeLevel()
        {
            Level += 1;
        }
    }
}
