/*
 * Runs the start-up sequence when the Start scene loads. It sets the frame rate, then, unless
 * server requests are disabled, checks the app version, authenticates a registered user or signs
 * up a new one, requests a packet index and starts social login. A StatusError from the version
 * check, authentication or sign-up skips the remaining server steps and goes straight to Loading,
 * so the game starts from local data. StatusWaitForInteraction from the version check or
 * authentication ends the sequence without loading. Loading loads game data, opens the last
 * episode and sends first- and second-launch statistics based on a launch counter kept in
 * PlayerPrefs.
 */
using System.Collections;
using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Enums;
using Welvalin.App.Server.Teldevel.Requests;
using Welvalin.Shared.Scripts;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;
using Welvalin.SplashScreen;
using UnityEngine;

namespace Welvalin.StartScene
{
    public class StartScene : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key counting the launches that reached Loading.
        /// </summary>
        private const string LaunchCounterKey = "LaunchCounter";
        
        // ReSharper disable once InconsistentNaming
        private IEnumerator Start()
        {
            InitApplication();
            

            if (RequestsManager.Instance.DisableServerRequests) //Для отладки без сервера
            {
                yield return Loading();
                yield break;
            }

            var checkVersionRequest = RequestsManager.Instance.GetRequest<CheckVersionRequest>();
            yield return checkVersionRequest.Send();
            // Only StatusError and StatusWaitForInteraction change the flow; every other result
            // falls through to authentication.
            switch (checkVersionRequest.Result)
            {
                case AppReponseStatus.StatusError:
                    yield return Loading();
                    yield break;
                case AppReponseStatus.StatusWaitForInteraction:
                    // Stops without calling Loading, so the game is not started from this
                    // coroutine.
                    yield break;
                case AppReponseStatus.StatusOnWithoutSave:
                case AppReponseStatus.StatusOfflineWithSave:
                case AppReponseStatus.StatusReset:
                case AppReponseStatus.StatusOk:
                case AppReponseStatus.StatusLiveTimeOver:
                case AppReponseStatus.StatusWrongCookie:
                case AppReponseStatus.StatusMaintenanceMode:
                case AppReponseStatus.StatusSaveDataError:
                default:
                    break;
            }

            // Registered users authenticate; others are signed up, with only StatusError handled,
            // so any other sign-up result continues on.
            if (RequestsManager.Instance.LocalDataManager.IsRegisteredUser())
            {
                var authRequest = RequestsManager.Instance.GetRequest<AuthRequest>();
                yield return authRequest.Send();
                switch (authRequest.Result)
                {
                    case AppReponseStatus.StatusError:
                        yield return Loading();
                        yield break;
                    case AppReponseStatus.StatusWaitForInteraction:
                        yield break;
                    case AppReponseStatus.StatusOk:
                    case AppReponseStatus.StatusOnWithoutSave:
                    case AppReponseStatus.StatusOfflineWithSave:
                    case AppReponseStatus.StatusReset:
                    case AppReponseStatus.StatusLiveTimeOver:
                    case AppReponseStatus.StatusWrongCookie:
                    case AppReponseStatus.StatusMaintenanceMode:
                    case AppReponseStatus.StatusSaveDataError:
                    default:
                        break;
                }
            }
            else
            {
                var signUpRequest = RequestsManager.Instance.GetRequest<SignUpRequest>();
                yield return signUpRequest.Send();
                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (signUpRequest.Result)
                {
                    case AppReponseStatus.StatusError:
                        yield return Loading();
                        yield break;
                }
            }

            var getPacketIndexRequest = RequestsManager.Instance.GetRequest<GetPacketIndexRequest>();
            // Its result is not checked, and the sequence continues either way.
            yield return getPacketIndexRequest.Send();

            RequestsManager.Instance.StartSocialLogin();
            yield return Loading();
        }

        private IEnumerator Loading()
        {
            yield return Game.LoadData();
            // Forces IsOpen so that a waiting load coroutine can start without the open animation;
            // Open returns early while it stays true.
            SplashScreen.SplashScreen.Instance.IsOpen = true;
            Game.SceneManager.LoadLastEpisode();

            // No progress means the last opened house id is 0.
            bool noProgress = Game.MapManager.GetLastOpenedHouseId() == 0;
            // Example: on a first launch there is no key, so the counter becomes 1; the next
            // launch reads 1 and makes it 2.
            int launchCounter = PlayerPrefs.HasKey(LaunchCounterKey) ? PlayerPrefs.GetInt(LaunchCounterKey) : 0;
            launchCounter++;

            // A first launch with no progress marks the player for tracking and sends the
            // first-start event.
            if (noProgress && launchCounter == 1)
            {
                PlayerPrefs.SetInt("TrackNPE", 1);
                DevToDevController.Instance.SendNpe_FirstStart();
            }
            // The second-start event is sent only for players marked on their first launch; from
            // the third launch on, neither event is sent.
            if (PlayerPrefs.HasKey("TrackNPE") && launchCounter == 2)
            {
                DevToDevController.Instance.SendNpe_SecondStart();
            }

            // Stored after both checks, so they see the incremented value for this launch.
            PlayerPrefs.SetInt(LaunchCounterKey, launchCounter);

            Debug.Log($"Version = {Game.GameVersion.BundleVersion} ({Game.GameVersion.BuildNumber})");
        }

        private void InitApplication()
        {
            // With vSync off, -1 leaves the platform's default frame rate; with vSync on, the
            // target is 60.
            Application.targetFrameRate = QualitySettings.vSyncCount <= 0 ? -1 : 60;
        }
    }
}
