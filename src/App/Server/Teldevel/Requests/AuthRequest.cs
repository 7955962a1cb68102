using System.Collections;
using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class AuthRequest : RequestWithIterator
    {
        public const string ActionName = "auth";

        protected override string Action => ActionName;

        protected override IEnumerator Run()
        {
            Method = HTTPMethods.Post;
            RawBodyData = RequestManager.LocalDataManager.Identifiers.GetSystemInfo().ToString();
            yield return ProcessRequest();

            UpdateSupportId();

            yield return true;
        }
    }
}
