/*
 * Shows a modal where the player links or unlinks a Facebook account, next to a gold reward
 * amount. On enable, the connect button is rebuilt from the locally stored connection state and
 * the Facebook service is activated. Init is a separate call that fills the reward text and wires
 * the close button. A login stores the user id and token, rebuilds the button, reports profile
 * analytics, re-authenticates registered users and closes the modal.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Requests;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Services;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Facebook
{
    public class FacebookConnectModal : ModalPanel
    {        
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _connectButton;
        [SerializeField] private TextMeshProUGUI _goldRewardText;
        [SerializeField] private TextMeshProUGUI _connectButtonText;

        private void OnEnable()
        {
            RefreshView();
            
            MonoSingleton<FacebookService>.Instance.Activate();
        }

        public void Init()
        {
            // The reward shown is the fixed literal 200, not read from any setting.
            _goldRewardText.text = 200.ToString();
            
            // Clearing listeners first keeps repeated Init calls from stacking several close
            // handlers.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close();
            });
        }

        private void RefreshView()
        {
            // Old listeners are removed so the button carries exactly one handler, disconnect or
            // login, matching the stored state.
            _connectButton.onClick.RemoveAllListeners();

            if (MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsFbConnected())
            {
                _connectButtonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_disconnect;
                _connectButton.onClick.AddListener(DisconnectHandler);
            }
            else
            {
                _connectButtonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_connect;
                _connectButton.onClick.AddListener(LoginHandler);
            }
        }
        
        private void DisconnectHandler()
        {
            MonoSingleton<RequestsManager>.Instance.LocalDataManager.DisconnectFb();
            
            RefreshView();
        }

        private void LoginHandler()
        {
            // The callback receives the access token; its user id and token string are stored
            // before the view is rebuilt, so the button switches to disconnect.
            MonoSingleton<FacebookService>.Instance.Login(accessToken =>
            {
                MonoSingleton<RequestsManager>.Instance.LocalDataManager.ConnectFb(accessToken.UserId, accessToken.TokenString);
                RefreshView();

                StartCoroutine(CollectFacebookUserData());

                // Only registered users are re-authenticated; response actions are turned off for
                // this request before it is sent.
                if (MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsRegisteredUser())
                {
                    var authRequest = MonoSingleton<RequestsManager>.Instance.GetRequest<AuthRequest>();
                    authRequest.HandleResponseActions = false;
                    StartCoroutine(authRequest.Send());
                }

                Close();
            });
        }
        
        /// <summary>
        /// Sends the connected event at once, then asks the service for profile data; the callback
        /// reports whenever that data arrives, not when this coroutine ends after its single yield.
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
                    // The first run of four digits in the birthday is taken as the birth year, and
                    // age is the current year minus it; a year at or after the current one gives
                    // zero or less, and then no age is sent.
                    var regexYear = new Regex("\\d{4}");
                    var match = regexYear.Match(birthdayStr);
                    if (match.Success)
                    {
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
