/*
 * A building that produces a resource over time once it is Working. The amount grows from
 * LastFarmTime at ResourcesPerMinute, is capped per collection by Capacity, and is capped over its
 * whole life by MaxResourcesCount, checked against FarmedCount. Collecting adds the amount to the
 * player, adds it to FarmedCount and restarts the clock. FarmedCount, LastFarmTime and Status are
 * restored from the save entry matching the Alias.
 */
using System;
using System.Linq;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;


namespace Welvalin.Map.InteractionObjects.Models
{
    public class FarmObject : InteractionBaseObject
    {
        /// <summary>
        /// Fires after FarmedCount and LastFarmTime have been updated for the collection.
        /// </summary>
        public System.Action OnCollectingResources = () => { };
        /// <summary>
        /// IsMinimumGenerated is true once at least this many resources are ready.
        /// </summary>
        public const int MinAmountOfGeneratedResourcesToShowIcon = 1;
        /// <summary>
        /// Running total collected over the farm's life; production stops once it reaches
        /// MaxResourcesCount.
        /// </summary>
        public int FarmedCount;
        /// <summary>
        /// Unix seconds of the last collection or repair; zero means production has not started.
        /// </summary>
        public int LastFarmTime;

        public FarmObject()
        {
            FarmedCount = 0;
            LastFarmTime = 0;
            Status = InteractionObjectStatus.Disabled;
        }
        
        public FarmObject(InteractionObjectBaseData farmSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = (FarmData)farmSettings;
            if (interactionObjectsSaveData.Farms == null)
            {
                return;
            }
            
            var saveData =
                interactionObjectsSaveData.Farms.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (saveData == null)
            {
                return;
            }

            FarmedCount = saveData.FarmedCount;
            LastFarmTime = saveData.LastFarmTime;
            Status = saveData.Status;
        }

        public override bool ShouldRecalculateLevelStatusesAfterBuilding { get { return false; } }

        public FarmData GetSettings()
        {
            return (FarmData) Settings;
        }
        
        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new FarmSaveData(this);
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

        public override void SetWorking()
        {
            if (Status != InteractionObjectStatus.Damaged)
            {
                return;
            }
            
            Status = InteractionObjectStatus.Working;
            // Production starts counting from the moment of repair.
            LastFarmTime = Game.CurrentUnixTimestamp();
            OnStatusChanged(Status);
            
            base.SetWorking();
        }

        public bool IsMinimumGenerated()
        {
            return GetGeneratedResourcesCount() >= MinAmountOfGeneratedResourcesToShowIcon;
        }

        public bool IsFull()
        {
            return GetGeneratedResourcesCount() >= GetSettings().Capacity;
        }

        /// <summary>
        /// Returns 0 when production has not started, when LastFarmTime is in the future, or when
        /// the lifetime maximum is reached. For 150 seconds at 2 per minute the amount is 5; with
        /// Capacity 4 it is 4. Any fraction rounds up, so 31 seconds gives 1.03, which becomes 2.
        /// With FarmedCount 18 and MaxResourcesCount 20 the result is cut to 2.
        /// </summary>
        public int GetGeneratedResourcesCount()
        {
            int currentTimestamp = Game.CurrentUnixTimestamp();
            FarmData settings = GetSettings();
            
            if (LastFarmTime == 0 || LastFarmTime > currentTimestamp || AllResourcesCollected())
            {
                return 0;
            }
            
            int timeDifference = currentTimestamp - LastFarmTime;
            int resourcesCount =  Mathf.CeilToInt(Mathf.Clamp(timeDifference * settings.ResourcesPerMinute / 60f, 0f,
                settings.Capacity));
            
            if (resourcesCount + FarmedCount > settings.MaxResourcesCount)
            {
                resourcesCount = settings.MaxResourcesCount - FarmedCount;
            }
            
            return resourcesCount;
        }
        
        /// <summary>
        /// LastFarmTime is reset to now, so production beyond Capacity since the last collection is
        /// not carried over. The call also goes through when the count is zero.
        /// </summary>
        public void CollectGeneratedResources()
        {
            int resourcesCount = GetGeneratedResourcesCount();
            Game.Player.AddResources(GetSettings().ResourceType, resourcesCount, true);
            FarmedCount += resourcesCount;
            LastFarmTime = Game.CurrentUnixTimestamp();
            
            OnCollectingResources();
        }

        public bool AllResourcesCollected()
        {
            return GetSettings().MaxResourcesCount <= FarmedCount;
        }

        /// <summary>
        /// The per-minute rate times 60, rounded up: 0.5 per minute gives 30.
        /// </summary>
        public int GetPerHour()
        {
            FarmData settings = GetSettings();
            return Mathf.CeilToInt(settings.ResourcesPerMinute * 60);
        }
    }
}
