/*
 * Snapshot of an episode blocker's alias and status that round-trips through JSON, with both enums
 * written as integers. The parameterless constructor leaves the alias and status at their enum
 * defaults.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class EpisodeBlockerSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public EpisodeBlockerSaveData()
        {
        }

        public EpisodeBlockerSaveData(JSONObject jsonObject)
        {
            // Reads the keys ToJson writes; the long from JSON is narrowed to int before the enum
            // cast.
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public EpisodeBlockerSaveData(EpisodeBlockerObject episodeBlocker) : this()
        {
            Alias = episodeBlocker.Settings.Alias;
            Status = episodeBlocker.Status;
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
