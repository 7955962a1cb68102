/*
 * Request base that callers fire without a coroutine. Send runs the subclass Init and sends the
 * request. A coroutine started on this component then waits for the response and calls
 * OnFinishRequest.
 */
using System;
using System.Collections;
using BestHTTP;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Abstracts
{
    public abstract class RequestWithoutIterator : AbstractRequest
    {
        public void Send()
        {
            // Disabled requests skip Init too, so nothing is prepared or sent.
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
			
	        // Send returns before the response arrives, and Result is set only when this coroutine
	        // finishes.
	        StartCoroutine(WaitForResponse(Request));
        }

        private IEnumerator WaitForResponse(HTTPRequest request)
        {
	        yield return request;
	        OnFinishRequest(request, request.Response);
        }
    }
}
