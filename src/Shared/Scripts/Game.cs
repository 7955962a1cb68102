using System;
using System.Collections;
using System.IO;
using Welvalin.App;
using Welvalin.App.Advertising;
using Welvalin.App.RateApp;
using Welvalin.EventSystem;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Purchasing.Managers;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Shared.Scripts
{
    public static class Game
    {
        private static GameConfig _config;
        private static GameVersion _gameVersion;
        private static Managers.SceneManager _sceneManager;
        private static bool _isSaveShouldBeCleared;

        public static PlayerManager Player { get; private set; }

        public static MapManager MapManager { get; private set; }

        public static SaveManager SaveManager { get; private set; }

        public static GameConfig Config => _config ?? (_config = new GameConfig());

        public static GameVersion GameVersion => _gameVersion ?? (_gameVersion = new GameVersion());

        public static Managers.SceneManager SceneManager => _sceneManager ?? (_sceneManager = Create(new Managers.SceneManager()));

        public static AdvertisingManager AdvertisingManager { get; private set; }

        public static PurchaseManager PurchaseManager { get; private set; }

        public static string ClearSaveFilePath => Application.persistentDataPath + "/ClearSave";

        public static int CurrentUnixTimestamp()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static bool IsSaveShouldBeCleared()
        {
            return _isSaveShouldBeCleared;
        }

        public static IEnumerator LoadData()
        {
            _isSaveShouldBeCleared = File.Exists(ClearSaveFilePath);

            SaveManager = new SaveManager();
            SaveManager.Init();
            yield return null;

            MapManager = new MapManager();
            MapManager.Init();
            AdvertisingManager = new AdvertisingManager(MapManager.SettingsController.MarketingSettings);
            yield return null;

            Player = new PlayerManager();
            Player.Init();
            new RateAppManager().Init();

            if (PurchaseManager == null)
            {
                PurchaseManager = new PurchaseManager();
            }

            if (_isSaveShouldBeCleared)
            {
                File.Delete(ClearSaveFilePath);
                _isSaveShouldBeCleared = false;
            }
        }

        public static void Reset()
        {
            Player = null;
            MapManager = null;
            SaveManager = null;
            _sceneManager = null;
            AdvertisingManager = null;
            MessagingSystem.Instance.Clear();
        }

        private static T Create<T>(T manager) where T : AbstractGameManager
        {
            manager.Init();
            return manager;
        }
    }
}
