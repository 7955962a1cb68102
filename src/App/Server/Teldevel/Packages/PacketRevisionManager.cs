using Welvalin.App.Server.Teldevel.Abstracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Packages
{
    public class PacketRevisionManager
    {
        private readonly List<AbstractPackage> _localPackages = new List<AbstractPackage>();
        private readonly PackageFactory _packageFactory;

        public PacketRevisionManager()
        {
            _packageFactory = new PackageFactory();

            Load();
        }

        public static string FilePath => Application.persistentDataPath + "/Revisions.json";

        public PackageFactory PackageFactory => _packageFactory;

        public bool IsPackageOutOfDate(string packageName, string revision)
        {
            AbstractPackage package = FindPackageWithName(packageName);
            return package == null || package.Revision != revision;
        }

        public bool IsValidPackageName(string packageName)
        {
            return packageName.StartsWith("c_level_data_") || packageName.StartsWith("c_object") ||
                packageName.StartsWith("u_save");
        }

        private AbstractPackage FindPackageWithName(string packageName)
        {
            return _localPackages.FirstOrDefault(package => package.Name == packageName);
        }

        public void UpdatePackageLocalRevision(string packageName, string revision)
        {
            AbstractPackage package = FindPackageWithName(packageName);

            if (package == null)
            {
                package = _packageFactory.CreatePackage(packageName, revision);
                _localPackages.Add(package);
            }
            else
            {
                package.Revision = revision;
            }

            try
            {
                File.WriteAllText(FilePath, new JSONObject(_localPackages.ToDictionary(x => x.Name, x => x.Revision)).ToString());
            }
            catch (Exception) { }
        }

        private void Load()
        {
            try
            {
                JSONObject json;

                if (File.Exists(FilePath))
                {
                    json = new JSONObject(File.ReadAllText(FilePath));
                }
                else
                {
                    var file = Resources.Load("Data/Revisions") as TextAsset;

                    if (file == null)
                    {
                        return;
                    }

                    json = new JSONObject(file.text);
                }

                if (!json.IsObject)
                {
                    return;
                }

                foreach (var package in json.ToDictionary())
                {
                    _localPackages.Add(_packageFactory.CreatePackage(package.Key, package.Value));
                }
            }
            catch (Exception) { }
        }
    }
}
