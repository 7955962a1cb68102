using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;

namespace Welvalin.App.Server.Teldevel.Responses
{
    public class RunResponseAction : AbstractResponseAction
    {
        public const string ActionName = "run";

        public RunResponseAction(HTTPRequest request) : base(request)
        {
        }

        public override bool Run(AbstractRequest request)
        {
            return true;
        }
    }
}
