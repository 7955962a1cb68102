/*
 * Generic singleton base that holds the settings every request reads through IRequestManager:
 * local data, endpoint, API key and decoder, and the server request switch. GetApiKey decrypts
 * ApiKey on each call, using ApiKeySecret as the key.
 */
using System;
using Welvalin.App.Server.Teldevel.Enums;
using Welvalin.App.Server.Teldevel.Heplers;
using Welvalin.App.Server.Teldevel.Interfaces;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Abstracts
{
	public abstract class AbstractRequestManager<T> : MonoSingleton<T>, IRequestManager where T : AbstractRequestManager<T>
	{ 
		public abstract ILocalDataManager LocalDataManager { get; }
		
		public abstract IApiKeyDecoder ApiKeyDecoder { get; }

		public string ChangingSupportIdTo { get; set; }

		public abstract string EndPoint { get; }
		
		public abstract string ApiKey { get; }
		
		public abstract string ApiKeySecret { get; }
		
		public abstract bool DisableServerRequests { get; }
		
		public string GetApiKey() {
			return ApiKeyDecoder.Decrypt(ApiKeySecret, ApiKey);
		}

		public abstract void Relogin();
		
		public abstract void NewVersionRevealed(string appVersion, string storeUrl);

		public abstract void AnotherPlayerSaveRevealed();

        public TRequest GetRequest<TRequest>()
        {
            // Each call makes a new GameObject named like [AuthRequest] and attaches a fresh
            // component bound to this manager.
            GameObject request = new GameObject("[" + typeof(TRequest).Name + "]");

            // The cast throws when TRequest is not an AbstractRequest, while a failed conversion
            // below returns default instead.
            AbstractRequest abstractRequest = (AbstractRequest)request.AddComponent(typeof(TRequest));
            if (abstractRequest != null)
            {
                abstractRequest.RequestManager = this;
                try
                {
                    TRequest requestObject = (TRequest)Convert.ChangeType(abstractRequest, typeof(TRequest));
                    if (requestObject != null)
                        return requestObject;
                }
                catch (Exception)
                {
                }
            }
            return default(TRequest);
        }
	}
}
