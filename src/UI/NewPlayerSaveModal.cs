/*
 * Asks the player during startup whether to load a save the server holds for another player. When
 * the requests manager reports such a save and the start scene is loaded, StopLoading is set on
 * the splash screen and the modal is wired and shown. Loading sends a select-user request and
 * reloads the game on success. Cancelling, a failed request or the start of a scene load clears
 * StopLoading and hides the modal.
 */
using System.Collections;
using System.Collections.Generic;
using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Enums;
using Welvalin.App.Server.Teldevel.Requests;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.SplashScreen;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI
{
    public class NewPlayerSaveModal : MonoBehaviour
    {
        [SerializeField] private Button _buttonLoad;
        [SerializeField] private Button _buttonCancel;

        [SerializeField] private Transform _panel;

        /// <summary>
        /// Shared by both buttons, so only the first click on either one acts until Init resets it.
        /// </summary>
        private bool _buttonClicked;

        public void Init()
        {
            _buttonClicked = false;
            
            _buttonLoad.onClick.RemoveAllListeners();
            _buttonLoad.onClick.AddListener(() =>
            {
                if (_buttonClicked)
                {
                    return;
                }
                
                _buttonClicked = true;
                
                // On success the modal is hidden and the game reloaded; any other result clears
                // StopLoading and hides the modal.
                StartCoroutine(DownloadProfileFromServer(() =>
                {
                    Hide();
                    MonoSingleton<SplashScreen.SplashScreen>.Instance.ReloadGame();
                }, () =>
                {
                    MonoSingleton<SplashScreen.SplashScreen>.Instance.StopLoading = false;
                    Hide();
                }));
            });

            _buttonCancel.onClick.RemoveAllListeners();
            _buttonCancel.onClick.AddListener(() =>
            {
                if (_buttonClicked)
                {
                    return;
                }
                
                _buttonClicked = true;
                
                MonoSingleton<SplashScreen.SplashScreen>.Instance.StopLoading = false;
                Hide();
            });
        }

        public void Show()
        {
            // A missing panel reference makes Show and Hide do nothing rather than throw.
            if (_panel == null)
            {
                return;
            }

            _panel.gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (_panel == null)
            {
                return;
            }

            _panel.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // There are no null checks here, so both singletons must exist when this object is
            // enabled; OnDisable checks them before unsubscribing.
            MonoSingleton<RequestsManager>.Instance.OnAnotherPlayerSaveRevealed += InstanceOnOnAnotherPlayerSaveRevealed;
            MonoSingleton<SplashScreen.SplashScreen>.Instance.OnSceneLoadStart += InstanceOnOnSceneLoadStart;
        }

        private void OnDisable()
        {
            if (MonoSingleton<SplashScreen.SplashScreen>.Instance != null)
            {
                MonoSingleton<SplashScreen.SplashScreen>.Instance.OnSceneLoadStart -= InstanceOnOnSceneLoadStart;
            }

            if (MonoSingleton<RequestsManager>.Instance != null)
            {
                MonoSingleton<RequestsManager>.Instance.OnAnotherPlayerSaveRevealed -= InstanceOnOnAnotherPlayerSaveRevealed;
            }
        }
        
        private void InstanceOnOnSceneLoadStart(string sceneName)
        {
            MonoSingleton<SplashScreen.SplashScreen>.Instance.StopLoading = false;
            Hide();
        }

        private void InstanceOnOnAnotherPlayerSaveRevealed()
        {
            // Reports arriving outside the start scene are ignored, leaving StopLoading as it was.
            if (!SceneManager.IsStartSceneLoaded())
            {
                return;
            }
            
            MonoSingleton<SplashScreen.SplashScreen>.Instance.StopLoading = true;
            Init();
            Show();
        }

        private static IEnumerator DownloadProfileFromServer(System.Action onSuccess, System.Action onFailure)
        {
            var selectUserRequest = MonoSingleton<RequestsManager>.Instance.GetRequest<SelectUserRequest>();
            // Yielding the send waits for the request to finish before its Result is read.
            yield return selectUserRequest.Send();
            
            Debug.Log($"Select user request result: {selectUserRequest.Result}");

            // Only StatusOk counts as success; every other status goes to onFailure.
            switch (selectUserRequest.Result)
            {
                case AppReponseStatus.StatusOk:
                    onSuccess();
                    break;
                default:
                    onFailure();
                    break;
            }
        }
    }
}
