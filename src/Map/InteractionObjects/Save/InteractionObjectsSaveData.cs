/*
 * Gathers all interaction-object save records for a map: two chest records plus one list per
 * object kind. The collecting constructor sorts live objects into those lists by building type,
 * asking each object for its own save data, and ToJson nests every list and both chests in one
 * JSON object.
 */
using System.Collections.Generic;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class InteractionObjectsSaveData
    {
        /// <summary>
        /// The two chests are passed to the collecting constructor separately, not taken from the
        /// object sequence.
        /// </summary>
        public ChestSaveData AdvChest;
        public ChestSaveData DailyChest;
        /// <summary>
        /// List initializers run before either constructor body, so every list exists and is empty
        /// unless the collecting constructor fills it.
        /// </summary>
        public List<FarmSaveData> Farms = new List<FarmSaveData>();
        public List<MarketPlaceSaveData> MarketPlaces = new List<MarketPlaceSaveData>();
        public List<EpisodeBlockerSaveData> EpisodeBlockers = new List<EpisodeBlockerSaveData>();
        public List<DecorationObjectSaveData> DecorationObjects = new List<DecorationObjectSaveData>();
        public List<ObeliskSaveData> Obelisks = new List<ObeliskSaveData>();
        public List<LevelBlockerSaveData> LevelBlockers = new List<LevelBlockerSaveData>();

        public InteractionObjectsSaveData()
        {
            // Empty chest records with zeroed fields, so ToJson can always write both chest
            // entries.
            AdvChest = new ChestSaveData();
            DailyChest = new ChestSaveData();
        }

        public InteractionObjectsSaveData(IEnumerable<InteractionBaseObject> interactionObjects, BaseChestObject advChest, BaseChestObject dailyChest)
        {
            // Both chests must be non-null, since the chest record constructor reads their fields
            // directly.
            AdvChest = new ChestSaveData(advChest);
            DailyChest = new ChestSaveData(dailyChest);
            // Objects keep their enumeration order within each list. Building types with no case
            // here are skipped. Each cast assumes CreateSaveData returns the record type for that
            // kind, and it throws InvalidCastException otherwise: for example, an Obelisk-typed
            // object returning anything but ObeliskSaveData.
            foreach (var interactionObject in interactionObjects)
                switch (interactionObject.Settings.BuildingType)
                {
                    case Enums.InteractionObjectType.Farm:
                        Farms.Add((FarmSaveData) interactionObject.CreateSaveData());
                        break;
                    case Enums.InteractionObjectType.MarketPlace:
                        MarketPlaces.Add((MarketPlaceSaveData) interactionObject.CreateSaveData());
                        break;
                    case Enums.InteractionObjectType.LevelBlocker:
                        LevelBlockers.Add((LevelBlockerSaveData) interactionObject.CreateSaveData());
                        break;
                    case Enums.InteractionObjectType.EpisodeBlocker:
                        EpisodeBlockers.Add((EpisodeBlockerSaveData) interactionObject.CreateSaveData());
                        break;
                    case Enums.InteractionObjectType.Decoration:
                        DecorationObjects.Add((DecorationObjectSaveData) interactionObject.CreateSaveData());
                        break;
                    case Enums.InteractionObjectType.Obelisk:
                        Obelisks.Add((ObeliskSaveData) interactionObject.CreateSaveData());
                        break;
                }
        }

        public JSONObject ToJson()
        {
            // Each list becomes an array even when empty, followed by the two chest objects, so a
            // reader always finds all eight keys.
            var json = new JSONObject(JSONObject.Type.OBJECT);
            var farms = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var farm in Farms) farms.Add(farm.ToJson());
            json.AddField("Farms", farms);
            var marketPlaces = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var marketPlace in MarketPlaces) marketPlaces.Add(marketPlace.ToJson());
            json.AddField("MarketPlaces", marketPlaces);
            var episodeBlockers = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var episodeBlocker in EpisodeBlockers) episodeBlockers.Add(episodeBlocker.ToJson());
            json.AddField("EpisodeBlockers", episodeBlockers);
            var decorationObjects = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var decorationObject in DecorationObjects) decorationObjects.Add(decorationObject.ToJson());
            json.AddField("DecorationObjects", decorationObjects);
            var obelisks = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var obelisk in Obelisks) obelisks.Add(obelisk.ToJson());
            json.AddField("Obelisks", obelisks);
            var levelBlockers = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var levelBlocker in LevelBlockers) levelBlockers.Add(levelBlocker.ToJson());
            json.AddField("LevelBlockers", levelBlockers);
            json.AddField("AdvChest", AdvChest.ToJson());
            json.AddField("DailyChest", DailyChest.ToJson());
            return json;
        }
    }
}
