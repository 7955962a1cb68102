/*
 * Holds a Facebook user id and access token and counts as connected only when both are non-empty.
 * It converts itself to and from a JSON object with user_id and access_token fields, and
 * LocalDataKey names the record that holds it.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.App.Server.Managers
{
    public class FacebookManager
    {
        public const  string LocalDataKey = "fb";
		
		
		private const string UserIdKey = "user_id";
        private const string AccessTokenKey = "access_token";

		
		public string UserId { get; private set; }
		public string AccessToken { get; private set; }


		public FacebookManager ()
		{
			UserId = string.Empty;
            AccessToken = string.Empty;
		}
		
		public FacebookManager (JSONObject jsonObject)
        {
			// Both fields must be present; otherwise the properties stay null and IsConnected
			// returns false.
			if(jsonObject.HasFields(UserIdKey, AccessTokenKey))
            {
				UserId = jsonObject[UserIdKey].str;
				AccessToken = jsonObject[AccessTokenKey].str;
			}
		}

		public bool IsConnected()
		{
			return !string.IsNullOrEmpty(UserId) && !string.IsNullOrEmpty(AccessToken);
		}

		public void Connect (string userId, string accessToken)
        {
			UnityEngine.Debug.Log("FB Connected to " + userId);
			
			this.UserId = userId;
			this.AccessToken = accessToken;

			// Only Connect sends a message; Disconnect changes the fields silently, and neither
			// method writes to disk.
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
				new SocialNetworkConnectedMessage(Enums.SocialNetworkType.Facebook), 0f);
        }

		public void Disconnect() {
			UserId = string.Empty;
			AccessToken = string.Empty;
		}

		public JSONObject ToJson ()
        {
			JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
			
			jsonObject.AddField(UserIdKey, UserId);
			jsonObject.AddField(AccessTokenKey, AccessToken);
			
			return jsonObject;
		}

	}
}
