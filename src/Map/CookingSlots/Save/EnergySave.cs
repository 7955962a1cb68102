/*
 * This class holds the persisted energy state: the count and the Unix start of the running
 * recovery cycle, zero when idle. A new save starts at the settings maximum with no cycle. The
 * model-based constructor copies the model's state and throws when storage is below the maximum
 * but no cycle is running, because nothing would accrue offline. JSON uses the "StartedAt" and
 * "Count" fields, and Count falls back to 0 when that field is missing.
 */
using System;
using Welvalin.Map.CookingSlots.Json;
using Welvalin.Map.CookingSlots.Models;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;


namespace Welvalin.Map.CookingSlots.Save
{
    [Serializable]
    public class EnergySave
    {
        public EnergySave()
        {
            Count = MapManager.SettingsController.EnergyRecoverySettings.MaxAmount;
            StartedAt = 0;
        }
        
        /// <summary>
        /// Chains to the default constructor first, so the settings lookup runs before both fields
        /// are overwritten from the model.
        /// </summary>
        public EnergySave(EnergyRecoverySlotModel model) : this()
        {
            StartedAt =model.StartedAt;
            Count = model.CookingSlotSave.Count;
            if (StartedAt == 0 && Count < MapManager.SettingsController.EnergyRecoverySettings.MaxAmount)
            {
                Debug.LogError("Logic error. Will produce nothing while offline");
                throw new Exception();
            }
        }

        public EnergySave(JSONObject jsonObject)
        {
            StartedAt = (int) jsonObject["StartedAt"].i;
            Count = (int?) (jsonObject["Count"]?.i) ?? 0;
        }

        public int StartedAt;
        public int Count { get; set; }
        
        
        public JSONObject ToJson()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("StartedAt", StartedAt);
            obj.AddField("Count", Count);
            return obj;
        }
    }
}
