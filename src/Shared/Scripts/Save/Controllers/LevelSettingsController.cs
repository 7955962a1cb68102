/*
 * Loads level layout data, preferring a file at the settings data path over the built-in text
 * resource. The int overload chooses the sub-level by whether the house has a boss and sets the
 * decoration from the house's episode. It then relies on the string overload to parse the JSON
 * into a new LevelData.
 */
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using System.IO;
using UnityEngine;
using Welvalin.App.Server.Managers;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    public static class LevelSettingsController
    {
        public static LevelData Load(int levelId)
        {
            string levelIdStr = levelId.ToString();
            HouseModel house = Game.MapManager.GetHouseById(levelId);

            // For level 12, this loads 12_b when the house has a boss on its current level and
            // 12_1 otherwise.
            if (house.HasBossOnCurrentLevel())
            {
                levelIdStr += "_b";
            }
            else
            {
                levelIdStr += "_1";
            }

            LevelData levelData = Load(levelIdStr);
            // Episodes 1 to 3 override the decoration; any other episode keeps the value read from
            // the JSON.
            switch (house.Settings.EpisodeId)
            {
                case 1:
                    levelData.DecorationType = Level.Scenes.Scripts.Enums.DecorationType.Simple;
                    break;
                case 2:
                    levelData.DecorationType = Level.Scenes.Scripts.Enums.DecorationType.Iron;
                    break;
                case 3:
                    levelData.DecorationType = Level.Scenes.Scripts.Enums.DecorationType.Winter;
                    break;
            }
            return levelData;
        }

        public static LevelData Load(string levelId)
        {
            var levelData = new LevelData();

            var path = SettingsFileManager.GetLevelDataPath(levelId);
            string levelDataStr;
            if (File.Exists(path))
            {
                levelDataStr = File.ReadAllText(path);
            }
            else
            {
                var source = "Data/Levels/Level" + levelId;
                var resource = Resources.Load(source, typeof(TextAsset)) as TextAsset;
                if (resource == null || string.IsNullOrEmpty(resource.text))
                {
                    // Missing or empty data returns a LevelData with default fields instead of
                    // null, so both overloads always return an object.
                    return levelData;
                }
                levelDataStr = resource.text;
            }

            // FromJsonOverwrite fills only the fields present in the JSON, and absent ones keep
            // their defaults.
            JsonUtility.FromJsonOverwrite(levelDataStr, levelData);

            return levelData;
        }

        private static bool LevelFileExists(int levelId, string subLevelName)
        {
            var levelIdStr = levelId + "_" + subLevelName;
            var path = SettingsFileManager.GetLevelDataPath(levelIdStr);

            if (File.Exists(path))
            {
                return true;
            }

            var source = "Data/Levels/Level" + levelIdStr;
            var resource = Resources.Load(source, typeof(TextAsset)) as TextAsset;

            return resource != null && !string.IsNullOrEmpty(resource.text);
        }
    }
}
