/*
 * Builds .json file paths under the persistent data path for level and settings data. For
 * settings, only the part after the last slash is kept, so "Ui/Shop" maps to
 * Resources/Data/Settings/Shop.json.
 */
using UnityEngine;

namespace Welvalin.App.Server.Managers
{
    public static class SettingsFileManager
    {
        public static string GetLevelDataPath(string levelId)
        {
	        return Application.persistentDataPath + "/Resources/Data/Levels/Level" + levelId + ".json";
        }
        
        public static string GetSettingsDataPath(string fileName)
        {
	        var searchName = fileName;
	        var splittedFileName = fileName.Split('/');
	        if (splittedFileName.Length > 1)
	        {
		        searchName = splittedFileName[splittedFileName.Length - 1];
	        }
	        return Application.persistentDataPath + "/Resources/Data/Settings/" + searchName + ".json";
        }
    }
}
