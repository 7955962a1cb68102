/*
 * Keeps the player's server identifiers (auth id, token, support id, Game Center and Google Play
 * ids) and Facebook login in memory and in LocalData.json under the persistent data path. The
 * constructor loads the file once. Each setter and each Facebook connect or disconnect rewrites
 * the whole file from the current fields. The connected and registered checks treat null and empty
 * strings alike.
 */
using System;
using Welvalin.App.Server.Teldevel.Heplers;
using Welvalin.App.Server.Teldevel.Interfaces;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.App.Server.Managers
{
	public class LocalDataManager : ILocalDataManager
	{
		private const string AuthIdKey = "AuthId";
        private const string TokenKey = "Token";
		private const string SupportIdKey = "SupportId";
		private const string GameCenterIdKey = "GameCenterId";
		private const string GooglePlayIdKey = "GooglePlayId";
		
		private string _authId;
		private string _token;
		private string _supportId;
		private string _gameCenterId;
		private string _googlePlayId;
		
		/// <summary>
		/// Created lazily on first access and never written to the file.
		/// </summary>
		private Identifiers _identifiers;
		
		private FacebookManager _facebookManager;
		
		/// <summary>
		/// Lazily created so that Save and the getters work even when Load found no Facebook
		/// record.
		/// </summary>
		private FacebookManager FacebookManager {
			get { return _facebookManager ?? (_facebookManager = new FacebookManager()); }
			set { _facebookManager = value; }
		}
		
		private static string FilePath {
			get { return Application.persistentDataPath + "/LocalData.json"; }
		}

		public LocalDataManager() {
			Load();
		}

		public Identifiers Identifiers
		{
			get { return _identifiers ?? (_identifiers = new Identifiers()); }
		}

		/// <summary>
		/// Connects first and then saves, so the stored fb record holds the new id and token.
		/// </summary>
		public void ConnectFb (string userId, string accessToken)
		{
			FacebookManager.Connect(userId, accessToken);

			Save();
		}

		public bool IsFbConnected() {
			return FacebookManager.IsConnected();
		}
		
		
		public void DisconnectFb() {
			FacebookManager.Disconnect();

			Save();
		}

		public string GetFbUserId() {
			return FacebookManager.UserId;
		}

		public string GetFbAccessToken() {
			return FacebookManager.AccessToken;
		}

		public string GetAuthId(){
			return _authId;
		}

		public void SetAuthId(string newAuthId){
			_authId = newAuthId;

			Save();
		}

		public string GetToken(){
			return _token;
		}

		public void SetToken(string newToken){
			_token = newToken;

			Save();
		}

		public string GetSupportId() {
			return _supportId;
		}

		public void SetSupportId(string newSupportId)
		{
			_supportId = newSupportId;
			
			Save();
		}
		
		public string GetGameCenterId(){
			return _gameCenterId;
		}
		
		public void SetGameCenterId(string newGameCenterId){
			_gameCenterId = newGameCenterId;

			Save();
		}

		public bool IsGooglePlayConnected() {
			return !string.IsNullOrEmpty(_googlePlayId);
		}
		
		public string GetGooglePlayId(){
			return _googlePlayId;
		}

		public void SetGooglePlayId(string newGooglePlayId){
			_googlePlayId = newGooglePlayId;

			Save();
		}

		public bool IsGameCenterConnected() {
			return !string.IsNullOrEmpty(_gameCenterId);
		}

		public bool IsRegisteredUser() {
			return !string.IsNullOrEmpty(_authId) && !string.IsNullOrEmpty(_token);
		}

		public string GetVersion() {
			return Shared.Scripts.Game.GameVersion.BundleVersion;
		}

		/// <summary>
		/// Clears only the token, so IsRegisteredUser returns false while the other ids are kept.
		/// </summary>
		public void ResetSavedLocalData() {
			SetToken(string.Empty);
		}

		private void Load()
		{
			// With no file, the string fields stay null rather than empty.
			if (!System.IO.File.Exists(FilePath)) {
				return;
			}
			
			// Any exception during the read or parse is swallowed, which leaves the fields
			// assigned before it and null for the rest.
			try {
				JSONObject localDataJson = new JSONObject(System.IO.File.ReadAllText(FilePath));
				
				// A key missing from the file yields an empty string; for example, a file with
				// only AuthId gives an empty token.
				_authId = !localDataJson.HasField(AuthIdKey) ? string.Empty : localDataJson[AuthIdKey].str;
				
				_token = !localDataJson.HasField(TokenKey) ? string.Empty : localDataJson[TokenKey].str;
				
				_supportId = !localDataJson.HasField(SupportIdKey) ? string.Empty : localDataJson[SupportIdKey].str;
				
				_gameCenterId = !localDataJson.HasField(GameCenterIdKey) ? string.Empty : localDataJson[GameCenterIdKey].str;
				
				_googlePlayId = !localDataJson.HasField(GooglePlayIdKey) ? string.Empty : localDataJson[GooglePlayIdKey].str;

				FacebookManager = !localDataJson.HasField(FacebookManager.LocalDataKey)
					? new FacebookManager()
					: new FacebookManager(localDataJson[FacebookManager.LocalDataKey]);
			}
			catch (Exception) {
			}
		}
		
		private void Save()
		{
			// Every field is written each time, so one setter call persists all current values.
			JSONObject localDataJson = new JSONObject(JSONObject.Type.OBJECT);
			
			localDataJson.AddField (AuthIdKey, _authId);
			
			localDataJson.AddField (TokenKey,  _token);
			
			localDataJson.AddField(SupportIdKey,  _supportId);
			
			localDataJson.AddField(GameCenterIdKey,  _gameCenterId);
			
			localDataJson.AddField(GooglePlayIdKey,  _googlePlayId);
			
			localDataJson.AddField(FacebookManager.LocalDataKey, FacebookManager.ToJson());
			
			// A failed write is ignored: memory keeps the new value, but the file keeps the old
			// one until a later save succeeds.
			try {
				System.IO.File.WriteAllText(FilePath, localDataJson.ToString());
			}
			catch (Exception) {
			}
		}
	}
}
