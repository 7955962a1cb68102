/*
 * Container for the map save. The parameterless constructor starts with no houses and new empty
 * sub-objects, and both level counters keep their default of 0.
 */
using System;
using Welvalin.Map.Houses.Save;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Map
{
    public class MapData
    {
        public HouseSaveData[] HousesSaveData;
        public InteractionObjectsSaveData InteractionObjectsSaveData;
        public MarketExchangePositionManagerSaveData MarketExchangePositionManagerSaveData;
        public Int32 LastPlayedLevelId;
        public Int32 LevelFinishedCount;

        public MapData()
        {
            HousesSaveData = new HouseSaveData[0];
            InteractionObjectsSaveData = new InteractionObjectsSaveData();
            MarketExchangePositionManagerSaveData = new MarketExchangePositionManagerSaveData();
        }

        /// <summary>
        /// Each field is read from the same JSON through its own MapSerialization helper.
        /// </summary>
        public MapData(JSONObject data)
        {
            HousesSaveData = MapSerialization.GetHouseSaveData(data);
            InteractionObjectsSaveData = MapSerialization.GetInteractionObjects(data);
            MarketExchangePositionManagerSaveData = MapSerialization.GetMarket(data);
            LastPlayedLevelId = MapSerialization.GetLastPlayedLevelId(data);
            LevelFinishedCount = MapSerialization.GetLevelFinishedCount(data);
        }
    }
}
