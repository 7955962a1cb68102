/*
 * Loads map-wide settings when constructed, overwriting its own public fields with JSON from the
 * settings data path, or from the Data/Settings/Map resource if no file is there. After a load,
 * ValidateSettings fills gaps in each house: it sets a default energy cost and copies level values
 * from the episode's template level at the same index. If neither source has text, the fields stay
 * at their defaults and validation is skipped.
 */
using System;
using System.IO;
using Welvalin.Map.Houses.Json;
using Welvalin.Map.CookingSlots.Json;
using UnityEngine;
using Welvalin.App.Advertising;
using Welvalin.App.Server.Managers;
using Welvalin.Map.InteractionObjects.Json;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    [Serializable]
    public class MapSettingsController
    {
        private const int DefaultBallsCountAtLevel = 3;

        public InteractionObjectSettings InteractionObjectSettings;
        public EnergyRecoverySettings EnergyRecoverySettings;
        public MarketingSettings MarketingSettings;
        public HouseData[] HouseSettings;
        public EpisodeData[] EpisodeSettings;

        private const string Path = "Data/Settings/Map";

        public MapSettingsController()
        {
            Load();
        }

        public bool IsEpisodeSettingsExists(int episodeId)
        {
            // Episode ids are 1-based: with three episodes, ids 1 to 3 return true, while 0 or 4
            // return false.
            return episodeId > 0 && EpisodeSettings.Length >= episodeId;
        }

        private void Load()
        {
            TextAsset asset;
            string jsonText;
            string path = SettingsFileManager.GetSettingsDataPath(Path);
            if (File.Exists(path))
            {
                jsonText = File.ReadAllText(path);
            }
            else
            {
                asset = Resources.Load(Path, typeof(TextAsset)) as TextAsset;
                if (asset == null || string.IsNullOrEmpty(asset.text))
                {
                    return;
                }
                jsonText = asset.text;
            }

            if (!string.IsNullOrEmpty(jsonText))
            {
                JsonUtility.FromJsonOverwrite(jsonText, this);
            }

            ValidateSettings();
        }

        private void ValidateSettings()
        {
            foreach (var houseData in HouseSettings)
            {
                if (!houseData.EnergyCost.IsInitialized())
                {
                    // Default energy cost, used when the house data leaves it uninitialized.
                    houseData.EnergyCost.First = 6;
                    houseData.EnergyCost.Repeat = 1;
                    houseData.EnergyCost.Consumable = 10;
                }

                // EpisodeId is 1-based; a house in episode 0 or past the last episode is logged
                // and keeps its own level values.
                int episodeIndex = houseData.EpisodeId - 1;
                if (episodeIndex < 0 || episodeIndex >= EpisodeSettings.Length)
                {
                    Debug.LogError("Bad episode index " + episodeIndex);
                    continue;
                }

                var episode = EpisodeSettings[episodeIndex];
                if (episode == null)
                {
                    continue;
                }

                // Level i of the house takes missing values from level i of the episode template,
                // so the template needs at least as many levels as the house.
                for (var levelsMap = 0; levelsMap < houseData.Levels.Length; levelsMap++)
                {
                    var levelSettings = houseData.Levels[levelsMap];

                    if (levelSettings.Stars == null)
                    {
                        levelSettings.Stars = episode.HouseSettings.Levels[levelsMap].Stars;
                    }

                    // Resources are replaced even when present but not initialized, whereas the
                    // other fields are replaced only when null.
                    if (levelSettings.Resources == null || !levelSettings.Resources.IsInitialized())
                    {
                        levelSettings.Resources = episode.HouseSettings.Levels[levelsMap].Resources;
                    }

                    if (levelSettings.ResourceRates == null)
                    {
                        levelSettings.ResourceRates = episode.HouseSettings.Levels[levelsMap].ResourceRates;
                    }

                    if (levelSettings.UpgradePrice == null)
                    {
                        levelSettings.UpgradePrice = episode.HouseSettings.Levels[levelsMap].UpgradePrice;
                    }

                    // A count of 0 falls back to the template and then to 3, so a level with 0
                    // balls whose template also has 0 ends up with 3.
                    if (levelSettings.BallsCount == 0)
                    {
                        levelSettings.BallsCount = episode.HouseSettings.Levels[levelsMap].BallsCount;
                        if (levelSettings.BallsCount == 0)
                            levelSettings.BallsCount = DefaultBallsCountAtLevel;
                    }
                }
            }
        }
    }
}
