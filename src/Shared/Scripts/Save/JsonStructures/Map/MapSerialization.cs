/*
 * Converts map save state between MapData and JSONObject through extension methods. ToJson writes
 * houses, interaction objects, market state, the last played level id and the finished level count
 * under fixed section names, and the Get readers pull each section back out by those same names.
 * Renaming a section constant therefore stops earlier saves from loading that section. Nested
 * records are written by their own ToJson extensions and rebuilt by their JSONObject constructors,
 * and GetMapData passes the whole object to the MapData constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Map.Houses.Save;

#pragma warning disable 618
namespace Welvalin.Shared.Scripts.Save.JsonStructures.Map
{
    public static class MapSerialization
    {
        /// <summary>
        /// These keys are the JSON field names stored in saves, shared by ToJson and the readers
        /// below.
        /// </summary>
        private const string HousesSaveSectionName = "HousesSaveData";
        private const string InteractionObjectsSaveSectionName = "InteractionObjectsSaveData";
        private const string MarketManagerSaveSectionName = "MarketExchangePositionManagerSaveData";
        
        private const string LastPlayedLevelIdSectionName = "LastPlayedLevelId";
        private const string LevelFinishedCountSectionName = "LevelFinishedCount";

        /// <summary>
        /// All parsing happens in the MapData constructor; this only gives it extension-method
        /// form.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static MapData GetMapData(this JSONObject data)
        {
            return new MapData(data);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static JSONObject ToJson(this MapData mapData)
        {
            // Houses go into an array in list order, each through HouseSaveData.ToJson;
            // interaction objects and market state are nested objects, and the last two sections
            // are plain integers.
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            JSONObject housesSaveData = new JSONObject(JSONObject.Type.ARRAY);
            foreach (HouseSaveData house in mapData.HousesSaveData)
            {
                housesSaveData.Add(house.ToJson());
            }
            jsonObject.AddField(HousesSaveSectionName, housesSaveData);
            jsonObject.AddField(InteractionObjectsSaveSectionName, mapData.InteractionObjectsSaveData.ToJson());
            jsonObject.AddField(MarketManagerSaveSectionName, mapData.MarketExchangePositionManagerSaveData.ToJson());
            jsonObject.AddField(LastPlayedLevelIdSectionName, mapData.LastPlayedLevelId);
            jsonObject.AddField(LevelFinishedCountSectionName, mapData.LevelFinishedCount);
            
            return jsonObject;
        }

        /// <summary>
        /// When the houses section lookup yields null, an empty array is returned, so a save
        /// without that section loads as a map with no houses. Otherwise each element is rebuilt by
        /// the HouseSaveData constructor at the same index.
        /// </summary>
        public static HouseSaveData[] GetHouseSaveData(this JSONObject baseData)
        {
            JSONObject housesSaveData = baseData[HousesSaveSectionName];
            if (housesSaveData == null)
            {
                return new HouseSaveData[0];
            }
            HouseSaveData[] houses = new HouseSaveData[housesSaveData.Count];

            for (int i = 0; i < housesSaveData.Count; i++)
            {
                houses[i] = new HouseSaveData(housesSaveData[i]);
            }

            return houses;
        }

        public static InteractionObjectsSaveData GetInteractionObjects(this JSONObject baseData)
        {
            JSONObject interactionObjectsSaveData = baseData[InteractionObjectsSaveSectionName];
            var advChest = interactionObjectsSaveData["AdvChest"];
            var dailyChest = interactionObjectsSaveData["DailyChest"] ?? interactionObjectsSaveData["Chest"]; // For backward compatibility with old saves.

            // Each list section is mapped element by element into its save-data type, keeping the
            // stored order; both chests are rebuilt from their own sub-objects.
            return new InteractionObjectsSaveData
            {
                Farms = interactionObjectsSaveData["Farms"].list.Select(item => new FarmSaveData(item)).ToList(),
                MarketPlaces = interactionObjectsSaveData["MarketPlaces"].list.Select(item => new MarketPlaceSaveData(item)).ToList(),
                EpisodeBlockers = interactionObjectsSaveData["EpisodeBlockers"].list.Select(item => new EpisodeBlockerSaveData(item)).ToList(),
                DecorationObjects = interactionObjectsSaveData["DecorationObjects"].list.Select(item => new DecorationObjectSaveData(item)).ToList(),
                Obelisks = interactionObjectsSaveData["Obelisks"].list.Select(item => new ObeliskSaveData(item)).ToList(),
                LevelBlockers = interactionObjectsSaveData["LevelBlockers"].list.Select(item => new LevelBlockerSaveData(item)).ToList(),
                AdvChest = new ChestSaveData(advChest),
                DailyChest = new ChestSaveData(dailyChest),
            };
        }

        /// <summary>
        /// Finished position names are copied in stored order, and the start time, read as a long,
        /// is narrowed to int.
        /// </summary>
        public static MarketExchangePositionManagerSaveData GetMarket(this JSONObject baseData)
        {
            JSONObject marketManagerSaveData = baseData[MarketManagerSaveSectionName];

            List<string> exchangeFinishedPositions = new List<string>();
            for (int i = 0; i < marketManagerSaveData["ExchangeFinishedPositions"].Count; ++i)
            {
                exchangeFinishedPositions.Add(marketManagerSaveData["ExchangeFinishedPositions"][i].str);
            }

            return new MarketExchangePositionManagerSaveData
            {
                CurrentExchangePositionName = marketManagerSaveData["CurrentExchangePositionName"].str,
                ExchangeStartedTime = (int)(marketManagerSaveData["ExchangeStartedTime"].i),
                ExchangeFinishedPositions = exchangeFinishedPositions,
            };
        }

        /// <summary>
        /// The stored number is read as a long and cast to int; GetLevelFinishedCount below does
        /// the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetLastPlayedLevelId(this JSONObject baseData)
        {
            return (int)baseData[LastPlayedLevelIdSectionName].i;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetLevelFinishedCount(this JSONObject baseData)
        {
            return (int)baseData[LevelFinishedCountSectionName].i;
        }
    }
}
