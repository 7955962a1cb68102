using Welvalin.App.Server.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Heplers
{
    public class Identifiers
    {
        public string AdvertId
        {
            get{ return GetDeviceUniqueIdentifier(); }
        }
        
        public string GetDeviceUniqueIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public string GetGameCenterId()
        {
            return RequestsManager.Instance.LocalDataManager.GetGameCenterId();
        }

        public string GetGooglePlayId()
        {
            return  RequestsManager.Instance.LocalDataManager.GetGooglePlayId();
        }

        public JSONObject GetSystemInfo()
        {
            var info = new JSONObject(JSONObject.Type.OBJECT);
            info.AddField("base_id", AdvertId);
            info.AddField("hw_id", GetDeviceUniqueIdentifier());
            info.AddField("dev_name", SystemInfo.deviceName);
            info.AddField("dev_model", SystemInfo.deviceModel);

            var param = new JSONObject(JSONObject.Type.OBJECT);
            param.AddField("display", Screen.currentResolution.width + "x" + Screen.currentResolution.height);
            param.AddField("devos", SystemInfo.operatingSystem);
            param.AddField("dev_chr", SystemInfo.processorFrequency + "MHz/" + SystemInfo.systemMemorySize + "RAM");
            param.AddField("tz", System.TimeZone.CurrentTimeZone.StandardName);
            param.AddField("applocale", I2.Loc.LocalizationManager.CurrentLanguage);
            param.AddField("syslocale", Application.systemLanguage.ToString());

            info.AddField("params", param);
            
            var accountsInfo = new JSONObject(JSONObject.Type.ARRAY);
            if (RequestsManager.Instance.LocalDataManager.IsGameCenterConnected())
            {
                var gameCenterInfo = new JSONObject(JSONObject.Type.OBJECT);
                gameCenterInfo.AddField("base_id", GetGameCenterId());
                accountsInfo.Add(gameCenterInfo);
            }
            else if (RequestsManager.Instance.LocalDataManager.IsGooglePlayConnected())
            {
                var googlePlayInfo = new JSONObject(JSONObject.Type.OBJECT);
                googlePlayInfo.AddField("base_id", GetGooglePlayId());
                accountsInfo.Add(googlePlayInfo);
            }
                
            if (RequestsManager.Instance.LocalDataManager.IsFbConnected())
            {
                var fbInfo = new JSONObject(JSONObject.Type.OBJECT);
                fbInfo.AddField("fb_id", RequestsManager.Instance.LocalDataManager.GetFbUserId());
                fbInfo.AddField("fb_token", RequestsManager.Instance.LocalDataManager.GetFbAccessToken());
                accountsInfo.Add(fbInfo);
            }

            info.AddField("accounts", accountsInfo);
            
            return info;
        }
    }
}
