/*
 * Saves a marketplace's alias, level and status, taken from a live MarketPlaceObject or parsed
 * from JSON, and emits the same three integer fields.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class MarketPlaceSaveData : InteractionObjectBaseSaveData
    {
        public int Level;
        public InteractionObjectStatus Status;

        public MarketPlaceSaveData()
        {
        }

        public MarketPlaceSaveData(MarketPlaceObject marketPlaceObject)
        {
            Alias = marketPlaceObject.Settings.Alias;
            Level = marketPlaceObject.Level;
            Status = marketPlaceObject.Status;
        }

        public MarketPlaceSaveData(JSONObject jsonObject)
        {
            // Reads exactly the keys ToJson writes; JSON numbers come back as long and are
            // narrowed to int, with the alias and status cast back to their enums.
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Level = (int)jsonObject["Level"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("Alias", (int)Alias);
            json.AddField("Level", Level);
            json.AddField("Status", (int)Status);
            return json;
        }
    }
}
