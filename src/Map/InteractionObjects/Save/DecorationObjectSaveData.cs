/*
 * Persists a decoration object's alias and status, both stored in JSON as integers so that ToJson
 * output can be read back by the JSON constructor.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class DecorationObjectSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public DecorationObjectSaveData()
        {
        }

        public DecorationObjectSaveData(JSONObject jsonObject)
        {
            // Enum values are restored from the integer form ToJson writes; these keys must stay
            // in step with ToJson.
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public DecorationObjectSaveData(DecorationObject decorationObject)
        {
            Alias = decorationObject.Settings.Alias;
            Status = decorationObject.Status;
        }

        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("Alias", (int)Alias);
            json.AddField("Status", (int)Status);
            return json;
        }
    }
}
