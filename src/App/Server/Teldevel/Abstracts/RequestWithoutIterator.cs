using System;
using BestHTTP;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Abstracts
{
    public abstract class RequestWithoutIterator : AbstractRequest
    {
        public void Send()
        {
            if (RequestManager.DisableServerRequests)
            {
                return;
            }
          
            Init();
            
            ProcessRequest();
        }

        protected abstract void Init();
        
        protected void ProcessRequest()
        {
	        var uri = GenerateRequestUri();
	        print("[Server Request]: " + GetRequestName()+ " to " + uri);

	        Request = new HTTPRequest(uri)
	        {
		        MethodType = Method,
		        DisableCache = true,
		        IsKeepAlive = IsKeepAlive,
		        ConnectTimeout = TimeSpan.FromSeconds(5),
		        Timeout = TimeSpan.FromSeconds(10)
	        };
	        SetRawData();
	        SetHeaders();
	        SetCookies();
	        Request.Send();
			
	        while (true) {

		        if(Request.State == HTTPRequestStates.Finished) {
			        OnFinishRequest(Request, Request.Response);
			        break;
		        }

		        if(Request.State == HTTPRequestStates.Aborted ||
		           Request.State == HTTPRequestStates.ConnectionTimedOut ||
		           Request.State == HTTPRequestStates.Error ||
		           Request.State == HTTPRequestStates.TimedOut) {
			        break;
		        }
	        }
        }
    }
}
