using System;
using System.IO;
using UnityEngine;

namespace Welvalin.App.Server.Packages
{
    public static class PackageFile
    {
        public static bool Write(string path, JSONObject data)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, data.ToString(true));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Package not saved to " + path + ": " + e.Message);
                return false;
            }
        }
    }
}
