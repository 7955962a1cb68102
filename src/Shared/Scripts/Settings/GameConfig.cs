/*
 * Collects app identifiers and third-party service settings as readonly fields set at
 * construction. The API endpoint, the API key and the debug flag are instead read from text assets
 * under Resources each time their property is accessed.
 */
using Welvalin.App.Advertising;
using Welvalin.App.Server.Teldevel.Enums;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Settings
{
    public class GameConfig
    {
        public readonly bool IsDevelopMode = false; // Must be "false" for public release!
        /// <summary>
        /// Each access loads and parses the Debug text asset again; if the asset is missing,
        /// Resources.Load returns null and the access throws.
        /// </summary>
        public bool IsDebugInfoEnabled => new JSONObject(((TextAsset)Resources.Load("Data/Settings/Debug", typeof(TextAsset))).text)["IsDebugInfoEnabled"].b; // Must be "false" for public release!
        public readonly string IosBundleId = "com.garrono.welvalin";
        public readonly string ItunesAppId = "YOUR_ITUNES_APP_ID";
        public readonly string AndroidPackageName = "com.garrono.welvalin";
        public readonly string AndroidAppId = "YOUR_ANDROID_APP_ID";
        
        /// <summary>
        /// Both read the Server text asset through ServerSettings, which parses it again on every
        /// access.
        /// </summary>
        public string ApiEndPoint => ServerSettings["ApiEndPoint"].str;
        public string ApiKey => ServerSettings["ApiKey"].str;
        public readonly ValidatePurchaseEnvironment ValidatePurchaseEnvironment = ValidatePurchaseEnvironment.Production;

        public readonly string ShopProductIdPrefix = "com.garrono.welvalin";

        public readonly DevToDevSettings DevToDev;
        public readonly FacebookAppSettings[] FacebookAppSettingses;

        public readonly AdvertisingPlatformType AdvPlatformType = AdvertisingPlatformType.TapDaq;

        public readonly string IosProvisionProfileId = "YOUR_PROVISION_PROFILE_ID";
        
        public readonly PublisherType PublisherType = PublisherType.Elvevio;
        public readonly string LeaderBoardId = "YOUR_LEADERBOARD_ID";
        public readonly string NativeSharingUrlSuffix = "f";
        public readonly string AppLink = "https://play.google.com/store/apps/details?id=com.garrono.welvalin";

        /// <summary>
        /// Static and uncached: each read loads the text asset and builds a new JSONObject from its
        /// text.
        /// </summary>
        private static JSONObject ServerSettings => new JSONObject(((TextAsset)Resources.Load("Data/Settings/Server", typeof(TextAsset))).text);

        public GameConfig()
        {
            DevToDev = new DevToDevSettings("YOUR_DEVTODEV_APP_KEY", "YOUR_DEVTODEV_SECRET_KEY");
            // Filled in the constructor with a single entry.
            FacebookAppSettingses = new[]
            {
                new FacebookAppSettings
                {
                    Name = "Welvalin",
                    AppId = "YOUR_FACEBOOK_APP_ID",
                    ClientToken = "YOUR_FACEBOOK_CLIENT_TOKEN"
                },
            };
        }
    }
}
