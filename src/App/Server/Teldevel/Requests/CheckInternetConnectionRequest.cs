using System.Collections;
using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class CheckInternetConnectionRequest : RequestWithIterator
    {
        protected override string Action => "report-online";

        protected override IEnumerator Run()
        {
            Method = HTTPMethods.Get;
            IsUnauthorizedAccess = true;

            yield return ProcessRequest();
        }
    }
}
