using System;
using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;
using System.Linq;

namespace Welvalin.App.Server.Teldevel.Responses
{
    public class SelectUserAction : AbstractResponseAction
    {
        public const string ActionName = "select-user";

        private const string SupportIdKey = "support_id";

        public SelectUserAction(HTTPRequest request) : base(request)
        {
        }

        public override bool Run(AbstractRequest request)
        {
            CheckSelectUserSupportId(request);
            request.RequestManager.AnotherPlayerSaveRevealed();
            return true;
        }

        private void CheckSelectUserSupportId(AbstractRequest request)
        {
            if (request.Result != Enums.AppReponseStatus.StatusOk)
            {
                return;
            }
            
            try
            {
                var checkRes = new JSONObject(Request.Response.DataAsText);
                
                if(checkRes["actions"].list.All(x => x.str != ActionName))
                    return;
                
                var supportId = checkRes[SupportIdKey].str.Replace("-", string.Empty);

                foreach (var user in checkRes["data"].list)
                {
                    if (user[SupportIdKey].str.Replace("-", string.Empty) != supportId)
                    {
                        request.RequestManager.ChangingSupportIdTo = user[SupportIdKey].str;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
