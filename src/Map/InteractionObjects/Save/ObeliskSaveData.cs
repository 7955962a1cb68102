/*
 * Save record for an obelisk, produced by ObeliskObject.CreateSaveData and looked up by alias when
 * an obelisk is rebuilt, where the first record with a matching alias wins.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class ObeliskSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public ObeliskSaveData()
        {
        }

        public ObeliskSaveData(JSONObject jsonObject)
        {
            // Enums travel as integers in JSON, read back as long and narrowed before the cast.
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public ObeliskSaveData(ObeliskObject obelisk)
        {
            Alias = obelisk.Settings.Alias;
            Status = obelisk.Status;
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
