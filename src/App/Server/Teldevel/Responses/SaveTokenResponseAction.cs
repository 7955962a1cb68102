using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;
using BestHTTP.Cookies;

namespace Welvalin.App.Server.Teldevel.Responses
{
    public class SaveTokenResponseAction : AbstractResponseAction
    {
        public const string ActionName = "save-token";
        
        public SaveTokenResponseAction(HTTPRequest request) : base(request)
        {
        }

        public override bool Run(AbstractRequest request)
        {
            Cookie token = Request.Response.Cookies.Find(x => x.Name == "_req_struct_token");

            if (token == null)
            {
                return false;
            }

            request.RequestManager.LocalDataManager.SetToken(token.Value);

            return true;
        }
    }
}
