/*
 * Save record for a level blocker: its alias and status, converted to and from a JSON object of
 * two integer fields. An empty constructor leaves both at their enum defaults.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class LevelBlockerSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public LevelBlockerSaveData()
        {
        }

        public LevelBlockerSaveData(JSONObject jsonObject)
        {
            // Keys mirror ToJson exactly; integer values are narrowed from long and cast back to
            // the enums.
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public LevelBlockerSaveData(LevelBlockerObject levelBlockerObject)
        {
            Alias = levelBlockerObject.Settings.Alias;
            Status = levelBlockerObject.Status;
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
