/*
 * Base component for one BestHTTP server call. Subclasses set Action, Method, path values, query
 * parameters and body. The send path builds the URI, fills the raw body, sets the JSON content
 * type and a SHA-256 signature header, and adds the stored token as a cookie. OnFinishRequest
 * turns the HTTP status and the code field of the JSON body into Result, runs the response actions
 * on success, and then calls OnAfterRequestCallback.
 */
using System.Text;
using BestHTTP;
using BestHTTP.Cookies;
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.App.Server.Teldevel.Enums;
using Welvalin.App.Server.Teldevel.Interfaces;
using Welvalin.App.Server.Teldevel.Packages;
using Welvalin.App.Server.Teldevel.Responses;
using UnityEngine;
using Sha256 = Welvalin.App.Server.Teldevel.Heplers.Sha256;

namespace Welvalin.App.Server.Teldevel.Abstracts
{
	public abstract class AbstractRequest : MonoBehaviour
	{
		public bool HandleResponseActions = true;
		public const string CookieTokenName = "_req_struct_token";
		protected const int ResponseHttpCodeOk = 200;
		private const int ResponseHttpCodeEmptyToken = 422;
		private const string SupportIdKey = "support_id";
		private const string ResponseCodeField = "code";
		
		private const string RequestSignatureHeaderName = "X-Req-Struct-Signature";
		
		public IRequestManager RequestManager { get; set; }
		
		public AppReponseStatus Result { get; protected set; }
		
		public HTTPRequest Request { get; protected set; }
		
		protected HTTPMethods Method;

		/// <summary>
		/// Appended in order as extra path segments after the action.
		/// </summary>
		protected readonly List<string> ActionValues = new List<string>();
		
		
		protected Dictionary<string, string> GetParams = new Dictionary<string, string>();

		protected string RawBodyData;

		protected abstract string Action { get; }
		
		protected bool IsKeepAlive;
		
		/// <summary>
		/// Keeps its last value if a response has no code field; a fresh request starts at 0.
		/// </summary>
		public int ResponsePacketStatusCode { get; private set; }
		
		protected bool IsUnauthorizedAccess = false;
		
		public Action<HTTPRequest, HTTPResponse> OnAfterRequestCallback;
		
		protected bool SendCookies = true;
		
		private PacketRevisionManager _packetRevisionManager;
		
		protected string GetRequestName() {
			return GetType().Name;
		}

		protected PacketRevisionManager PacketRevisionManager
		{
			get { return _packetRevisionManager ?? (_packetRevisionManager = new PacketRevisionManager()); }
		}

		protected void SetRawData() {
			if(string.IsNullOrEmpty(RawBodyData)) {
				return;
			}
			
			Request.RawData = Encoding.UTF8.GetBytes(RawBodyData);
		}

		protected void SetHeaders() {
			Request.SetHeader("Content-Type", "application/json");

			Request.SetHeader(RequestSignatureHeaderName, CalculateRequestSignature(Action));
		}

		protected void SetCookies() {
			if(!SendCookies) {
				return;
			}

			Request.Cookies.Add(new Cookie(CookieTokenName, RequestManager.LocalDataManager.GetToken()));
		}

		private string CalculateRequestSignature(string action) {
			
			// Only the sign-up action signs with the advertising id, and every other action signs
			// with the stored auth id. The header value is the SHA-256 of id, action and decoded
			// API key joined together.
			string id = action == "sign-up" ? RequestManager.LocalDataManager.Identifiers.AdvertId : RequestManager.LocalDataManager.GetAuthId();
			return Sha256.Hash(id + action + RequestManager.GetApiKey());
		}

		/// <summary>
		/// Produces
		/// endpoint[-simulate]/gpgs/&lt;version&gt;/&lt;action&gt;[/&lt;value&gt;...][?k1=v1&amp;k2=v2].
		/// For example, action save with values a and b and one parameter x=1 gives
		/// .../gpgs/&lt;version&gt;/save/a/b?x=1.
		/// </summary>
		protected Uri GenerateRequestUri() {
			StringBuilder requestUriStringBuilder = new StringBuilder();

			requestUriStringBuilder.Append(RequestManager.EndPoint);

			if(IsUnauthorizedAccess) {
				// Unauthorized access appends -simulate to the endpoint and adds
				// support_id=_public to the query.
				requestUriStringBuilder.Append("-simulate");
			}

			requestUriStringBuilder.Append("/gpgs/");
			
			requestUriStringBuilder.Append(RequestManager.LocalDataManager.GetVersion());
			requestUriStringBuilder.Append("/");
			
			requestUriStringBuilder.Append(Action);

			if(ActionValues.Count > 0) {
				foreach(var actionValue in ActionValues) {
					requestUriStringBuilder.Append("/");
					requestUriStringBuilder.Append(actionValue);
				}
			}

			if(IsUnauthorizedAccess) {
				// Dictionary.Add throws if support_id is already present, so the URI is built once
				// per request.
				GetParams.Add(SupportIdKey, "_public");
			}
			
			if(GetParams != null && GetParams.Count > 0) {
				requestUriStringBuilder.Append("?");

				var keys = GetParams.Keys.ToArray();
				for(var index = 0; index < keys.Length; index++) {
					requestUriStringBuilder.Append(keys[index]);
					requestUriStringBuilder.Append("=");
					requestUriStringBuilder.Append(GetParams[keys[index]]);
				
					if(index + 1 < keys.Length) {
						requestUriStringBuilder.Append("&");
					}
				}
			}
			
			return new Uri(requestUriStringBuilder.ToString());
		}
		
		
		protected virtual void UpdateSupportId() {
			// The support id is read only from responses that ended in StatusOk.
			if(Result != AppReponseStatus.StatusOk) {
				return;
			}
			
			JSONObject requestResponseJson = new JSONObject(Request.Response.DataAsText);
			
			if(requestResponseJson.HasField(SupportIdKey)){
				RequestManager.LocalDataManager.SetSupportId(requestResponseJson[SupportIdKey].str);
			}
		}
		
		protected void OnFinishRequest(HTTPRequest request, HTTPResponse response) {
			// A transport failure or any non-200 HTTP status gives StatusError without reading the
			// body.
			if(request.State == HTTPRequestStates.Finished && response.StatusCode == ResponseHttpCodeOk) {
				JSONObject requestResponseJson = new JSONObject(response.DataAsText);

				if (requestResponseJson.HasField(ResponseCodeField)){
					ResponsePacketStatusCode = (int)requestResponseJson[ResponseCodeField].i;
				}
				
				// The body's code decides the outcome. A code of 422 maps to StatusEmptyToken, and
				// any other non-200 code or a missing code (0) maps to StatusError. A code of 200
				// runs the response actions, and their success decides StatusOk.
				if (ResponsePacketStatusCode != ResponseHttpCodeOk){
					Result = ResponsePacketStatusCode == ResponseHttpCodeEmptyToken 
					? AppReponseStatus.StatusEmptyToken : AppReponseStatus.StatusError;
				}
				else {
					var actionSuccessResult = ResponseActionsManager.RunActions(this);
					Result = actionSuccessResult ? AppReponseStatus.StatusOk : AppReponseStatus.StatusError;
				}

			}
			else {
				Result = AppReponseStatus.StatusError;
			}

			// Called for every outcome, after Result is set.
			if (OnAfterRequestCallback != null)
				OnAfterRequestCallback(request, response);
		}
	}
}
