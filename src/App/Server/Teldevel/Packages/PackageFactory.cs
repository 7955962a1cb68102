using Welvalin.App.Server.Teldevel.Abstracts;
using Welvalin.App.Server.Teldevel.Interfaces;
using Welvalin.App.Server.Packages;

namespace Welvalin.App.Server.Teldevel.Packages
{
    public class PackageFactory
    {
        public AbstractPackage CreatePackage(string packageName, string revision)
        {
            if (packageName.StartsWith("c_level_data_"))
            {
                return new LevelsPackage(packageName, revision);
            }
          
            if (packageName.StartsWith("c_object"))
            {
                return new SettingsPackage(packageName, revision);
            }

            if (packageName.StartsWith("u_save"))
            {
                return new UserSavePackage(packageName, revision);
            }

            return null;
        }
    }
}
