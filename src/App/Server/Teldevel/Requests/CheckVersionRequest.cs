using System.Collections;
using System.Collections.Generic;
using Welvalin.App.Server.Teldevel.Abstracts;
using System.Linq;
using Welvalin.App.Server.Teldevel.Enums;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class CheckVersionRequest : RequestWithIterator
    {
        private const string MainParamPackageName = "c_mainparam";

        protected override string Action => "download";

        private const string ResponseDataFieldName = "data";
        private const string ResponseMainParamSectionFieldName = "MainParam";
        private const string ResponseVarNameField = "var_name";
        private const string ResponseVarNameValue = "var_val";

        protected override IEnumerator Run()
        {
            IsUnauthorizedAccess = true;

            ActionValues.Clear();
            ActionValues.Add(MainParamPackageName);

            yield return ProcessRequest();

            ProcessResponse();
        }

        private void ProcessResponse()
        {
            if (Result == AppReponseStatus.StatusError)
            {
                return;
            }

            var json = new JSONObject(Request.Response.DataAsText);

            if (!IsValidJsonResponse(json))
            {
                return;
            }

            var mainParamSection = json[ResponseDataFieldName][ResponseMainParamSectionFieldName].list;

            var mainParamSectionAsDictionary = mainParamSection.ToDictionary(t => t[ResponseVarNameField].str, t => t[ResponseVarNameValue].str);

            var storeLinkKey = GetStoreLinkKey();
            var storeVersionKey = GetStoreVersionKey();

            if (!mainParamSectionAsDictionary.ContainsKey(storeVersionKey) ||
                !mainParamSectionAsDictionary.ContainsKey(storeLinkKey))
            {
                return;
            }
            
            if (IsUpdateNeeded(Shared.Scripts.Game.GameVersion.BundleVersion, mainParamSectionAsDictionary[storeVersionKey]))
            {
                Result = AppReponseStatus.StatusWaitForInteraction;
                RequestManager.NewVersionRevealed(mainParamSectionAsDictionary[storeVersionKey], mainParamSectionAsDictionary[storeLinkKey]);
            }
        }

        private static bool IsUpdateNeeded(string clientVersionString, string serverVersionString)
        {
            var clientVersion = new System.Version(clientVersionString);
            var serverVersion = new System.Version(serverVersionString);

            return clientVersion.CompareTo(serverVersion) < 0;
        }

        private static bool IsValidJsonResponse(JSONObject json)
        {
            return json.HasField(ResponseDataFieldName) && 
                json[ResponseDataFieldName].HasField(ResponseMainParamSectionFieldName) &&
                json[ResponseDataFieldName][ResponseMainParamSectionFieldName].IsArray;
        }
        
        private string GetStoreLinkKey()
        {
            var storeLink = Config.AndroidPackageName + ".google_play_store_link";
            return storeLink.Replace(".", "_").ToLower();
        }
        
        private string GetStoreVersionKey()
        {
            var storeVersion = Config.AndroidPackageName + ".google_play_build_version";
            return storeVersion.Replace(".", "_").ToLower();
        }
    }
}
