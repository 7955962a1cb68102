/*
 * Base for a response step that keeps the HTTP request and reports success from Run.
 */
using BestHTTP;

namespace Welvalin.App.Server.Teldevel.Abstracts
{
	public abstract class AbstractResponseAction
	{
		protected readonly HTTPRequest Request;

		protected AbstractResponseAction(HTTPRequest request)
		{
			Request = request;
		}

		public abstract bool Run(AbstractRequest request);
	}
}
