/*
 * Request base whose Send is a coroutine: it wraps the subclass Run in a CoroutineWithData and
 * waits for it. ProcessRequest builds, sends and awaits one HTTP request, then sets Result through
 * OnFinishRequest.
 */
using BestHTTP;
using System;
using System.Collections;
using Welvalin.App.Server.Teldevel.Heplers;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Abstracts
{
    public abstract class RequestWithIterator : AbstractRequest {

        private CoroutineWithData _coroutine;

        protected abstract IEnumerator Run();
        
        public IEnumerator Send() {
            // With requests disabled, the coroutine ends at once, Run never starts and Result
            // keeps its value.
            if (RequestManager.DisableServerRequests) {
                yield break;
            }
            
            _coroutine = new CoroutineWithData(this, Run());
            yield return _coroutine.Coroutine;
        }

        protected IEnumerator ProcessRequest()
        {
            Uri uri = GenerateRequestUri();
            print("[Server Request]: " + GetRequestName());
            
            Request = new HTTPRequest(uri)
            {
                MethodType = Method,
                DisableCache = true,
                IsKeepAlive = IsKeepAlive,
                ConnectTimeout = TimeSpan.FromSeconds(5),
                Timeout = TimeSpan.FromSeconds(10)
            };

            // Request must exist before these calls, because each of them writes to it.
            SetRawData();

            SetHeaders();

            SetCookies();

            Request.Send();

            yield return StartCoroutine(Request);

            OnFinishRequest(Request, Request.Response);
        }
    }
}
