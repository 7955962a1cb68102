/*
 * Drives one settings button that links or unlinks a Facebook account, and deactivates its object
 * when the Facebook service reports it is unavailable. On enable, the button is rebuilt from the
 * stored connection state and the service is activated. A login stores the user id and token,
 * rebuilds the button, sends profile analytics, and sends an auth request for registered users.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Requests;
using Welvalin.Services;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Facebook
{
    public class FacebookSettingsController : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TextMeshProUGUI _buttonText;

        private void OnEnable()
        {
            RefreshView();
            
            MonoSingleton<FacebookService>.Instance.Activate();
        }
        
        private void DisconnectHandler()
        {
            MonoSingleton<RequestsManager>.Instance.LocalDataManager.DisconnectFb();
            
            RefreshView();
        }

        private void LoginHandler()
        {
            MonoSingleton<FacebookService>.Instance.Login(accessToken =>
            {
                MonoSingleton<RequestsManager>.Instance.LocalDataManager.ConnectFb(accessToken.UserId, accessToken.TokenString);
                RefreshView();

                StartCoroutine(CollectFacebookUserData());
                
                // Only registered users get the auth request; it runs as a coroutine on this
                // component without changing HandleResponseActions.
                if (MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsRegisteredUser())
                {
                    StartCoroutine(MonoSingleton<RequestsManager>.Instance.GetRequest<AuthRequest>().Send());
                }
            });
        }

        private void RefreshView()
        {
            // Deactivating the object does not stop this method, so the button below is still
            // rewired to the current state.
            if (!MonoSingleton<FacebookService>.Instance.IsAvailable())
            {
                gameObject.SetActive(false);
            }
            
            // Listeners are cleared first so exactly one handler, disconnect or login, is
            // attached.
            _button.onClick.RemoveAllListeners();

            if (MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsFbConnected())
            {
                _buttonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_disconnect;
                _button.onClick.AddListener(DisconnectHandler);
            }
            else
            {
                _buttonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_connect;
                _button.onClick.AddListener(LoginHandler);
            }
        }

        /// <summary>
        /// The coroutine ends after one yield; gender and age are sent from the callback whenever
        /// the profile data arrives.
        /// </summary>
        private static IEnumerator CollectFacebookUserData()
        {
            MonoSingleton<DevToDevController>.Instance.SendConnectedToFacebook();
		    
            MonoSingleton<FacebookService>.Instance.CollectUserData(graphResult =>
            {
                if (graphResult.ResultDictionary.TryGetValue("gender", out string genderStr))
                {
                    MonoSingleton<DevToDevController>.Instance.SendGender(genderStr);
                }
                
                if (graphResult.ResultDictionary.TryGetValue("birthday", out string birthdayStr))
                {
                    var regexYear = new Regex("\\d{4}");
                    var match = regexYear.Match(birthdayStr);
                    if (match.Success)
                    {
                        // Age is the current year minus the first four-digit run in the birthday;
                        // results of zero or below are dropped.
                        var age = DateTime.Today.Year - int.Parse(match.Value);
                        if (age > 0)
                        {
                            MonoSingleton<DevToDevController>.Instance.SendAge(age);
                        }
                    }
                }
            });

            yield return true;
        }
    }
}
