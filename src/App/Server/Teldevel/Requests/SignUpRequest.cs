using System.Collections;
using System.Collections.Generic;
using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;

namespace Welvalin.App.Server.Teldevel.Requests
{
    [System.Serializable]
    public class SignUpRequest : RequestWithIterator
    {
        public const string ActionName = "sign-up";

        private const string BaseIdGetParam = "base_id";

        protected override string Action
        {
            get { return ActionName; }
        }

        protected override IEnumerator Run()
        {
            Method = HTTPMethods.Post;
            RawBodyData = RequestManager.LocalDataManager.Identifiers.GetSystemInfo().ToString();

            GetParams = new Dictionary<string, string>
            {
                {BaseIdGetParam, RequestManager.LocalDataManager.Identifiers.AdvertId}
            };
            
            SendCookies = false;
            yield return ProcessRequest();

            UpdateSupportId();

            yield return true;
        }
    }
}
