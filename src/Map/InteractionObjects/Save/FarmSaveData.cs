/*
 * Persists a farm's alias, harvest count, last farm time and status, read from a live FarmObject
 * or from JSON and written back with matching keys.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class FarmSaveData : InteractionObjectBaseSaveData
    {
        public int FarmedCount;
        public int LastFarmTime;
        public InteractionObjectStatus Status;

        public FarmSaveData()
        {
        }

        public FarmSaveData(FarmObject farm)
        {
            Alias = farm.Settings.Alias;
            FarmedCount = farm.FarmedCount;
            LastFarmTime = farm.LastFarmTime;
            Status = farm.Status;
        }

        /// <summary>
        /// Each key must exist under the name ToJson uses; values arrive as long and are narrowed
        /// to int, and the enums are restored from their integer values.
        /// </summary>
        public FarmSaveData(JSONObject jsonObject)
        {
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            FarmedCount = (int)jsonObject["FarmedCount"].i;
            LastFarmTime = (int)jsonObject["LastFarmTime"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("Alias", (int)Alias);
            json.AddField("FarmedCount", FarmedCount);
            json.AddField("LastFarmTime", LastFarmTime);
            json.AddField("Status", (int)Status);
            return json;
        }
    }
}
