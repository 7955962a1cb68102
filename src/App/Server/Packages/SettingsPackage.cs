using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Abstracts;

namespace Welvalin.App.Server.Packages
{
    public class SettingsPackage : AbstractPackage
    {
        private const string NamePrefix = "c_object_";

        public SettingsPackage(string packageName, string packageRevision) : base(packageName, packageRevision)
        {
        }

        public override bool Save(JSONObject packageData)
        {
            return Name.StartsWith(NamePrefix) &&
                   PackageFile.Write(SettingsFileManager.GetSettingsDataPath(Name.Substring(NamePrefix.Length)), packageData);
        }
    }
}
