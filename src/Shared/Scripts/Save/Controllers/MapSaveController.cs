/*
 * Keeps the map save both in memory and in Map.json under the persistent data path. MapData loads
 * lazily on its first read. Save() refreshes houses, interaction objects and market exchange
 * positions from the MapManager before writing, and Save(MapData) writes the data and then
 * replaces the cached copy.
 */
using Welvalin.Map.Houses.Models;
using Welvalin.Map.Houses.Save;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts.Save.JsonStructures.Map;
using System;
using Welvalin.Map.Scripts.Controllers;
using System.IO;
using System.Linq;
using Welvalin.Tutorial;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    public class MapSaveController
    {
        [NonSerialized]
        public int SessionLastWinHouseId;

        private MapData _currentMapData;
        public MapData MapData
        {
            // Loads at most once; later reads return the cache until Save(MapData) replaces it.
            get { return _currentMapData ?? (_currentMapData = Load()); }
        }

        private string FilePath
        {
            get { return Application.persistentDataPath + "/Map.json"; }
        }

        public void Save()
        {
            // While the tutorial does not allow saving, nothing is written and the cache is left
            // unchanged.
            if (!TutorialController.Instance.IsSaveAllowed())
                return;

            MapManager mapManager = Game.MapManager;

            // Empty houses are left out of the saved house list.
            MapData.HousesSaveData = mapManager.Houses.Values.Where(h => !h.IsEmptyHouse()).Select(v => v.CreateSaveData()).ToArray();
            MapData.InteractionObjectsSaveData = new InteractionObjectsSaveData(mapManager.InteractionObjects, mapManager.AdvChest, mapManager.DailyChest);
            MapData.MarketExchangePositionManagerSaveData = new MarketExchangePositionManagerSaveData(Game.MapManager.MarketExchangePositionManager);

            Save(MapData);
        }

        public void Save(MapData mapData)
        {
            Save(MapSerialization.ToJson(mapData));
            // The cache is replaced only after the write, so a write that throws leaves the old
            // data cached.
            _currentMapData = mapData;
        }

        public HouseSaveData GetHouseSaveDataByHouseId(int houseId)
        {
            return MapData.HousesSaveData == null ? null : MapData.HousesSaveData.FirstOrDefault(x => x.Id == houseId);
        }

        private void Save(JSONObject jsonObject)
        {
            File.WriteAllText(FilePath, jsonObject.ToString(true));
        }

        private MapData Load()
        {
            JSONObject json = LoadAsJsonObject();
            // An empty or missing save gives a fresh MapData.
            return json.Count > 0 ? MapSerialization.GetMapData(json) : new MapData();
        }

        public JSONObject LoadAsJsonObject()
        {
            // Clearing happens as a side effect of reading and before the file check, so a cleared
            // save then reads as empty.
            if (Game.IsSaveShouldBeCleared())
            {
                RemoveSaveFile();
            }

            if (!File.Exists(FilePath))
                return new JSONObject();

            string saveData = File.ReadAllText(FilePath);
            return new JSONObject(saveData);
        }

        private void RemoveSaveFile()
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
    }
}
