/*
 * Reads the version data from a JSON text asset under Resources when constructed, and can write it
 * back with a new build number. The constructor loads and parses it. UpdateBuildNumber rebuilds a
 * JSON object from the current fields and writes it to a file under the project's Assets/Resources
 * folder.
 */
using System.IO;
using UnityEngine;

namespace Welvalin.App
{
    public class GameVersion
    {
        private const string FilePath = "Data/Settings/Version";

        private const string BundleVersionKey = "BundleVersion";
        private const string BuildNumberKey = "BuildNumber";
        public string BundleVersion;
        public string BuildNumber;

        public GameVersion()
        {
            var asset = Resources.Load(FilePath, typeof(TextAsset)) as TextAsset;
            // With no asset found, both fields stay null and the constructor returns without
            // parsing.
            if (asset == null)
            {
                return;
            }

            var jsonObject = new JSONObject(asset.text);
            FromJson(jsonObject);
        }


        public void UpdateBuildNumber(string buildNumber)
        {
            BuildNumber = buildNumber;
            // The whole object is rebuilt from both fields, so BundleVersion keeps whatever value
            // was loaded, including null.
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField(BundleVersionKey, BundleVersion);
            jsonObject.AddField(BuildNumberKey, BuildNumber);

            // The path is FilePath with ".json" appended, which is the file Resources.Load reads
            // without its extension. The output is pretty-printed.
            File.WriteAllText("Assets/Resources/" + FilePath + ".json", jsonObject.ToString(true));
        }

        private void FromJson(JSONObject @object)
        {
            BundleVersion = @object[BundleVersionKey].str;
            BuildNumber = @object[BuildNumberKey].str;
        }
    }
}
