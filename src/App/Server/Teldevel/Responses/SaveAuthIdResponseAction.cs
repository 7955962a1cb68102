using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;

namespace Welvalin.App.Server.Teldevel.Responses
{
    public class SaveAuthIdResponseAction : AbstractResponseAction
    {
        public const string ActionName = "save-auth_id";

        private const string ResponseAuthIdKey = "auth_id";
        
        public SaveAuthIdResponseAction(HTTPRequest request) : base(request)
        {
        }

        public override bool Run(AbstractRequest request)
        {
            var json = new JSONObject(Request.Response.DataAsText);

            if (!json.keys.Contains(ResponseAuthIdKey))
            {
                return false;
            }
            
            request.RequestManager.LocalDataManager.SetAuthId(json[ResponseAuthIdKey].str);

            return true;
        }
    }
}
