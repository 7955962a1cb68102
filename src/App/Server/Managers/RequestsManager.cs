/*
 * Singleton request manager that supplies the server settings, local data store and key decoder to
 * each request. It drives the app-level flows built on them: Google Play sign-in followed by an
 * auth request, receipt validation, internet checks, and a save upload when the app is paused.
 * Request objects come from GetRequest and are started either as coroutines on this component or
 * by their own Send. Server hooks for relogin, a new app version and another player's save become
 * a scene reload or QAction events.
 */
using System;
using BestHTTP;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Welvalin.App.Achievments;
using Welvalin.App.LeaderBoard;
using Welvalin.App.Server.Teldevel.Abstracts;
using Welvalin.App.Server.Teldevel.Heplers;
using Welvalin.App.Server.Teldevel.Interfaces;
using Welvalin.App.Server.Teldevel.Requests;
using Welvalin.Shared.Library;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Tutorial;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Welvalin.App.Server.Managers
{
	public class RequestsManager : AbstractRequestManager<RequestsManager>
	{
		public QAction<string, string> OnNewAppVersionRevealed = new QAction<string, string> ();

		public QAction OnAnotherPlayerSaveRevealed = new QAction();
		
		/// <summary>
		/// Serialized so it can be set in the inspector; the request Send methods return early when
		/// it is true.
		/// </summary>
		[SerializeField] private bool _disableServerRequests = false;
		
		private ILocalDataManager _localDataManager;

		private IApiKeyDecoder _apiKeyDecoder;

		public bool IsAuthenticated { get; private set; }

		public override bool DisableServerRequests {
			get { return _disableServerRequests; }
		}
		
		public override ILocalDataManager LocalDataManager {
			get { return _localDataManager ?? (_localDataManager = new LocalDataManager()); }
		}

		public override IApiKeyDecoder ApiKeyDecoder {
			get { return _apiKeyDecoder ?? (_apiKeyDecoder = new ApiKeyDecoder()); }
		}

		public override string EndPoint {
			get { return Config.ApiEndPoint; }
		}

		public override string ApiKey {
			get {return Config.ApiKey;}
		}

		public override string ApiKeySecret {
			get {return "ApiKey";}
		}
		
		/// <summary>
		/// The token is cleared before the reload, so IsRegisteredUser is false in the reloaded
		/// scene.
		/// </summary>
		public override void Relogin () {
			LocalDataManager.ResetSavedLocalData();
			
			SceneManager.ReloadCurrentScene();
		}
		
		public override void NewVersionRevealed (string buildVersion, string storeUrl) {
			OnNewAppVersionRevealed.Invoke(buildVersion, storeUrl);
		}
		
		public override void AnotherPlayerSaveRevealed () {
			// Fires only while a support id change is pending in ChangingSupportIdTo.
			if(!string.IsNullOrEmpty(ChangingSupportIdTo)) {
				OnAnotherPlayerSaveRevealed.Invoke();
			}
		}

		public void CheckInternetAccessAndDo(Action internetEnabledAction, Action internetDisabledAction)
		{
			StartCoroutine(CheckInternetAccess(internetEnabledAction, internetDisabledAction));
		}

		public void ValidateReceipt(JSONObject purchaseDataJson, Action onValidCallback,
			Action<JSONObject> onDidntResponseCallback)
		{
			var validatePurchaseRequest = GetRequest<ValidatePurchaseRequest>();
			validatePurchaseRequest.Init(purchaseDataJson, onValidCallback, onDidntResponseCallback);
			StartCoroutine(validatePurchaseRequest.Send());
		}

		public void StartSocialLogin()
		{
			StartCoroutine(LoginToSocial());
		}
		
		public bool TryToAuthenticate()
		{
			// Returns false only when the user is already signed in; true means sign-in was
			// started, not that it succeeded.
			if (Social.localUser.authenticated == true)
			{
				Debug.Log("[Social]: User already authenticated");
				return false;
			}
			Debug.Log("[Social]: Trying login to social");
			PlayGamesPlatform.DebugLogEnabled = Config.IsDebugInfoEnabled;
			PlayGamesPlatform.Activate();
			Social.localUser.Authenticate((success, error) =>
			{
				// Sign-in counts as failed only when both the callback flag and the local user
				// state are false.
				if (!success && !Social.localUser.authenticated)
				{
					Debug.Log("[Social]: Can't authenticate user: " + error);
					return;
				}

				Debug.Log("[Social]: Authenticate successfully.");
				AchievmentsManager.Instance.InitializeAchievments();
				LeaderBoardManager.Instance.Initialize();
				IsAuthenticated = true;

				// An unchanged Google Play id skips the auth request; a new id is stored first,
				// and then AuthRequest is sent.
				if (LocalDataManager.GetGooglePlayId() == Social.localUser.id)
				{
					return;
				}
				LocalDataManager.SetGooglePlayId(Social.localUser.id);
				StartCoroutine(GetRequest<AuthRequest>().Send());
			});
			return true;
		}
        
        private IEnumerator LoginToSocial ()
        {
	        if (!TryToAuthenticate())
	        {
		        yield break;
	        }
            yield return true;
        }

        void OnApplicationPause(bool paused)
        {
	        // Saves only when the app goes to the background and the start scene is not loaded.
	        if(!paused || SceneManager.IsStartSceneLoaded()) {
		        return;
	        }
	        SaveManager.SaveAll();
	        UploadSaveToServer();
        }

        private void UploadSaveToServer()
        {
	        if (!TutorialController.Instance.IsSaveAllowed())
	        {
		        return;
	        }
	        GetRequest<UploadSaveRequest>().Send();
        }

        private IEnumerator CheckInternetAccess(Action internetEnabledAction, Action internetDisabledAction)
        {
	        CheckInternetConnectionRequest internetConnectionRequest = GetRequest<CheckInternetConnectionRequest>();
	        // Any result other than StatusError counts as online; for example, StatusEmptyToken
	        // runs internetEnabledAction.
	        yield return internetConnectionRequest.Send();

	        if (internetConnectionRequest.Result != Teldevel.Enums.AppReponseStatus.StatusError)
	        {
		        internetEnabledAction.Invoke();
	        }
	        else
	        {
		        internetDisabledAction.Invoke();
	        }
        }
	}
}
