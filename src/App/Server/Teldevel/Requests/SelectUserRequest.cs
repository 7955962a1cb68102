using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;
using System.Collections;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class SelectUserRequest : RequestWithIterator
    {
        private const string SelectSupportIdFieldName = "select_support_id";
        
        public string SelectUserId { get; set; }

        protected override string Action
        {
            get { return "select-user"; }
        }

        protected override IEnumerator Run()
        {
            var body = RequestManager.LocalDataManager.Identifiers.GetSystemInfo();
            body.AddField(SelectSupportIdFieldName, RequestManager.ChangingSupportIdTo);
            
            RawBodyData = body.ToString();
            Method = HTTPMethods.Post;

            yield return ProcessRequest();
        }
    }
}
