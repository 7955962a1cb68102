using Welvalin.App.Server.Teldevel.Abstracts;
using UnityEngine;

namespace Welvalin.App.Server.Packages
{
    public class UserSavePackage : AbstractPackage
    {
        private const string SaveDataKey = "save_data";

        public UserSavePackage(string packageName, string packageRevision) : base(packageName, packageRevision)
        {
        }

        public override bool Save(JSONObject packageData)
        {
            if (!packageData.HasField(SaveDataKey) || !packageData[SaveDataKey].HasFields(new[] {"player", "map"}))
            {
                return false;
            }

            var saveData = packageData[SaveDataKey];
            return PackageFile.Write(Application.persistentDataPath + "/Player.json", saveData["player"]) &&
                   PackageFile.Write(Application.persistentDataPath + "/Map.json", saveData["map"]);
        }
    }
}
