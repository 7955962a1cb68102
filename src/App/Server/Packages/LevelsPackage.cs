using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Abstracts;

namespace Welvalin.App.Server.Packages
{
    public class LevelsPackage : AbstractPackage
    {
        private const string NamePrefix = "c_level_data_";

        public LevelsPackage(string packageName, string packageRevision) : base(packageName, packageRevision)
        {
        }

        public override bool Save(JSONObject packageData)
        {
            return PackageFile.Write(SettingsFileManager.GetLevelDataPath(Name.Substring(NamePrefix.Length)), packageData);
        }
    }
}
