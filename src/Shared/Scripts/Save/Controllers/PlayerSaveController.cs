/*
 * Keeps the player's progress in a JSON file under Unity's persistent data folder. The PlayerData
 * getter loads the file into a cache on first use. On every read it then overwrites the cached
 * fields with live state from Game.Player and the dialog, quest and tutorial controllers. Save()
 * writes that fresh snapshot through PlayerSerialization unless the tutorial controller forbids
 * saving, and then replaces the cache. Loading deletes the file first when
 * Game.IsSaveShouldBeCleared asks for it.
 */
using System;
using System.IO;
using System.Linq;
using Welvalin.Balls.Enums;
using Welvalin.Dialogs;
using Welvalin.Quests.Behaviour;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    public class PlayerSaveController
    {
        public PlayerSaveController()
        {
        }

        /// <summary>
        /// Cached player data, null until the first read of PlayerData fills it from Load and
        /// replaced after each permitted Save.
        /// </summary>
        private PlayerData _currentPlayerData;

        /// <summary>
        /// Read, write and delete all use this same path, "/Player.json" appended to
        /// Application.persistentDataPath.
        /// </summary>
        private string FilePath
        {
            get { return Application.persistentDataPath + "/Player.json"; }
        }

        public PlayerData PlayerData
        {
            // Every get mutates and returns the same cached instance, so a reference taken from an
            // earlier read also sees these updates.
            get
            {
                if (_currentPlayerData == null) _currentPlayerData = Load();

                var playerManager = Game.Player;

                // Each key/value entry becomes an item with Category set to the key and Count set
                // to the value.
                _currentPlayerData.Resources = playerManager.Resources
                    .Select(resource => new ResourceCategoryItem {Category = resource.Key, Count = resource.Value}).ToArray();

                _currentPlayerData.Balls = playerManager.Balls
                    .Select(ball => new BallCategoryItem {Category = ball.Key, Count = ball.Value}).ToArray();

                _currentPlayerData.Spells = playerManager.Spells
                    .Select(spell => new SpellCategoryItem {Category = spell.Key, Count = spell.Value}).ToArray();

                _currentPlayerData.RewardsToTake = playerManager.RewadsItems;

                _currentPlayerData.RepairConsumables = playerManager.RepairConsumables
                    .Select(consumable => new Map.InteractionObjects.Json.RepairConsumable
                        {Consumable = consumable.Key, Count = consumable.Value}).ToArray();

                _currentPlayerData.ShowedInfoCards = Game.Player.ShowedInfoCards;
                // Dialog progress arrives as a string and is parsed into a JSONObject here.
                _currentPlayerData.DialogsJsonData =
                    new JSONObject(MonoSingleton<DialogsController>.Instance.GetDialogsProgressJsonString());
                _currentPlayerData.Energy = playerManager.EnergySave;

                // Active quests are stored as an array of string IDs.
                var activeQuestsArray = new JSONObject(JSONObject.Type.ARRAY);
                var activeQuests = MonoSingleton<QuestController>.Instance.GetActiveQuests();

                foreach (var quest in activeQuests)
                {
                    // BitConverter.ToString writes the ID bytes as hyphen-joined uppercase hex
                    // pairs, e.g. bytes 0x0A, 0xFF give "0A-FF".
                    var questId = BitConverter.ToString(quest.Id.ToByteArray());
                    activeQuestsArray.list.Add(new JSONObject(JSONObject.Type.STRING) { str = questId });
                }

                _currentPlayerData.ActiveQuestsJsonData = activeQuestsArray;
                // DateTime.ToBinary packs the kind and ticks into a long that DateTime.FromBinary
                // can restore.
                _currentPlayerData.LastRefreshDate =
                    MonoSingleton<QuestController>.Instance.LastUpdateDateTime.ToBinary();
                // Quest progress is turned into text and parsed again, producing a separate
                // JSONObject.
                _currentPlayerData.QuestsJsonData = new JSONObject(MonoSingleton<QuestController>.Instance
                    .QuestsSerializer.GetJsonObjectProgress().ToString());

                _currentPlayerData.TutorialJsonData = MonoSingleton<TutorialController>.Instance.ProgressToJson();

                _currentPlayerData.RepairConsumables = playerManager.RepairConsumables
                    .Select(consumable => new Map.InteractionObjects.Json.RepairConsumable
                        {Consumable = consumable.Key, Count = consumable.Value}).ToArray();

                _currentPlayerData.IsRatedApp = playerManager.IsRatedApp;
                _currentPlayerData.IsPaying = playerManager.IsPaying;
                _currentPlayerData.TotalScore = playerManager.TotalScore;

                return _currentPlayerData;
            }
        }

        /// <summary>
        /// A missing or empty file gives a Count of 0, so defaults are returned instead of parsing.
        /// </summary>
        public PlayerData Load()
        {
            JSONObject jsonObject = LoadAsJsonObject();
            return (jsonObject.Count <= 0) ? new PlayerData() : PlayerSerialization.GetPlayerData(jsonObject);
        }

        /// <summary>
        /// The clear check runs before the existence check, so a cleared save reads back as an
        /// empty JSONObject; read errors from File.ReadAllText propagate.
        /// </summary>
        public JSONObject LoadAsJsonObject()
        {
            if (Game.IsSaveShouldBeCleared()) RemoveSaveFile();
            if (!File.Exists(FilePath)) return new JSONObject();
            var saveAsJson = File.ReadAllText(FilePath);
            return new JSONObject(saveAsJson);
        }

        /// <summary>
        /// Reading PlayerData loads from disk first if nothing is cached, then saves the live
        /// snapshot.
        /// </summary>
        public void Save()
        {
            Save(PlayerData);
        }

        /// <summary>
        /// When saving is not allowed, nothing is written and the cache is kept. The cache is
        /// replaced only after the write returns, so a throwing write leaves the old cache in
        /// place.
        /// </summary>
        public void Save(PlayerData data)
        {
            if (!MonoSingleton<TutorialController>.Instance.IsSaveAllowed()) return;
            var playerSaveJson = PlayerSerialization.ToJson(data);
            Save(playerSaveJson);
            _currentPlayerData = data;
        }

        /// <summary>
        /// Overwrites the whole file with pretty-printed JSON, skipping the tutorial check and
        /// leaving the cache untouched.
        /// </summary>
        public void Save(JSONObject jsonObject)
        {
            File.WriteAllText(FilePath, jsonObject.ToString(true));
        }

        /// <summary>
        /// Called only from LoadAsJsonObject when the save has to be cleared.
        /// </summary>
        private void RemoveSaveFile()
        {
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }
}
