using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;

namespace Welvalin.App.Server.Teldevel.Responses
{
    public class AuthAction : AbstractResponseAction
    {
        private const string SupportIdKey = "support_id";
        public const string ActionName = "auth";


        public AuthAction(HTTPRequest request) : base(request){}

        public override bool Run(AbstractRequest request)
        {
            if (request.Result != Enums.AppReponseStatus.StatusOk)
            {
                return false;
            }

            var json = new JSONObject(Request.Response.DataAsText);
            
            if (json.HasField(SupportIdKey))
            {
                request.RequestManager.LocalDataManager.SetSupportId(json[SupportIdKey].str);
            }

            return true;
        }
    }
}
