/*
 * Drives the marketplace icon through three views, mirroring the status held by
 * MapManager.MarketExchangePositionManager: exchange in progress with a radial fill and timer,
 * finished with a collect button, and idle. Init reads that status and subscribes to
 * OnExchangeStart, and OnDisable removes the subscription. FixedUpdate counts the exchange down
 * and switches to the finished view when no time is left. Collect shows the received amount as
 * floating text and spawns flying resources. Close then finishes the exchange, saves player and
 * map, and hides the icons at the end of the frame.
 */
using System;
using System.Linq;
using Welvalin.FlyingResources;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class MarketPlaceExchangeTimeIcon : MonoBehaviour
    {
        [Header("Exchange in progress")]
        [SerializeField]
        private GameObject _exchangingInProgress;
        [SerializeField]
        private Image _exchangeInProgressRadialImage;
        [SerializeField]
        private Image _exchangeInProgressResourceImage;
        [SerializeField]
        private TextMeshProUGUI _exchangeInProgressTimer;
        [Header("Exchange finished")]
        [SerializeField]
        private GameObject _exchangeFinished;
        [SerializeField]
        private Button _exchangeFinishedButton;
        [SerializeField]
        private Image _exchangeFinishedButtonResourceImage;
        [SerializeField]
        private FloatingText _floatingTextPrefab;
        [Header("Idle")]
        [SerializeField]
        private GameObject _idle;
        /// <summary>
        /// Cached in Awake and used to fade the idle view in.
        /// </summary>
        private CanvasGroup _idleCanvasGroup;

        /// <summary>
        /// Local copy of the exchange status, set by Init, OnExchangeStart and FixedUpdate;
        /// FixedUpdate does nothing unless it is Exchanging.
        /// </summary>
        private MarketPlaceExchangeStatus _status;
        private MarketPlaceObject _marketPlace;
        /// <summary>
        /// A single floating text created in Awake and reused for each collection.
        /// </summary>
        private FloatingText _floatingText;
        /// <summary>
        /// Guards Collect against repeated calls; Collect sets it and only WaitToClose clears it,
        /// at the end of the frame.
        /// </summary>
        private bool _isCollectingResoruces;

        /// <summary>
        /// Field for marketplace Tutor
        /// </summary>
        public Button ExchangeFinishedButton => _exchangeFinishedButton;

        public void Init(MarketPlaceObject marketPlace)
        {
            _marketPlace = marketPlace;
            _isCollectingResoruces = false;
            MapManager.MarketExchangePositionManager.OnExchangeStart += OnExchangeStart;
            _exchangeFinishedButton.onClick.RemoveAllListeners();
            _exchangeFinishedButton.onClick.AddListener(Collect);
            _status = MapManager.MarketExchangePositionManager.GetStatus();
            gameObject.SetActive(true);
            switch (_status)
            {
                case MarketPlaceExchangeStatus.None:
                    HideIcons();
                    break;
                case MarketPlaceExchangeStatus.Exchanging:
                    SetExchangingView();
                    break;
                case MarketPlaceExchangeStatus.Finished:
                    SetFinishedView();
                    break;
                default:
                    // A status outside the three known values throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Collect()
        {
            if (_isCollectingResoruces) return;
            _isCollectingResoruces = true;
            var position = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();
            // No reward is shown or spawned when there is no current position or the exchange has
            // not finished, but Close still runs and finishes the exchange.
            if (position != null && MapManager.MarketExchangePositionManager.IsExchangingFinished())
            {
                ShowFloatingText(position.To.Count);
                MonoSingleton<FlyingResourcesManager>.Instance.Spawn(position.To.Count, position.To.Resource, transform);
            }
            Close();
        }

        private void Awake()
        {
            // Instantiated once without a parent; its own finish callback hides it again after
            // each use.
            _floatingText = Instantiate(_floatingTextPrefab);
            _idleCanvasGroup = _idle.GetComponent<CanvasGroup>();
        }

        private void FixedUpdate()
        {
            if(_status != MarketPlaceExchangeStatus.Exchanging)
                return;
            var exchangeTimeLeft = MapManager.MarketExchangePositionManager.GetExchangeTimeLeft();
            if (exchangeTimeLeft > 0)
            {
                var currentPosition = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();
                // The fill is the share of time left: 30 of 120 seconds left gives 0.25, so the
                // ring empties as the exchange runs.
                _exchangeInProgressRadialImage.fillAmount = (float) exchangeTimeLeft / currentPosition.Time;
                _exchangeInProgressTimer.text = FormatSecondsToText(exchangeTimeLeft);
            }
            else
            {
                // Time left of zero or less switches the status once, so later calls return early.
                _status = MarketPlaceExchangeStatus.Finished;
                SetFinishedView();
            }
        }

        private void OnDisable()
        {
            MapManager.MarketExchangePositionManager.OnExchangeStart -= OnExchangeStart;
        }

        private void ShowFloatingText(int resources)
        {
            _floatingText.Init(transform.position, resources.ToString(), () =>
            {
                _floatingText.gameObject.SetActive(false);
            }, false);
            _floatingText.gameObject.SetActive(true);
            _floatingText.Spawn();
        }

        private System.Collections.IEnumerator WaitToClose()
        {
            // Hiding the icons and clearing the guard wait for the end of the frame, so a second
            // click in the same frame is still blocked.
            yield return new WaitForEndOfFrame();
            HideIcons();
            _isCollectingResoruces = false;
        }

        private static string FormatSecondsToText(int seconds)
        {
            // 125 seconds gives 2 minutes and 5 seconds, shown as "02:05"; the 00 format pads to
            // at least two digits, so 6000 seconds shows "100:00".
            var minutes = Mathf.FloorToInt(seconds / 60F);
            var minutesSeconds = seconds - (60 * minutes);
            return $"{minutes:00}:{minutesSeconds:00}";
        }

        private void OnExchangeStart()
        {
            // The status is set before the view is updated, and player and map are saved
            // afterwards.
            _status = MarketPlaceExchangeStatus.Exchanging;
            SetExchangingView();
            SaveManager.PlayerSaveController.Save();
            SaveManager.MapSaveController.Save();
        }

        private void SetExchangingView()
        {
            // When the marketplace is not working the view is left unchanged, but the status set
            // by the caller stays, so FixedUpdate still updates the fill and timer.
            if (!_marketPlace.IsWorking())
                return;

            var marketPlacePosition = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();
            var exchangeTimeLeft = MapManager.MarketExchangePositionManager.GetExchangeTimeLeft();
            _exchangingInProgress.SetActive(true);
            _exchangeFinished.SetActive(false);
            _idle.SetActive(false);
            _exchangeInProgressRadialImage.fillAmount = (float) exchangeTimeLeft / marketPlacePosition.Time;
            _exchangeInProgressResourceImage.sprite = SpriteManager.Instance.LoadSprite(marketPlacePosition.To.Resource);
            _exchangeInProgressTimer.text = FormatSecondsToText(exchangeTimeLeft);
        }

        private void SetFinishedView()
        {
            if (!_marketPlace.IsWorking())
                return;

            var marketPlacePosition = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();
            _exchangingInProgress.SetActive(false);
            _exchangeFinished.SetActive(true);
            _idle.SetActive(false);
            _exchangeFinishedButtonResourceImage.sprite = 
                SpriteManager.Instance.LoadSprite(marketPlacePosition.To.Resource);
        }

        private void HideIcons()
        {
            _exchangingInProgress.SetActive(false);
            _exchangeFinished.SetActive(false);
            var all = MapManager.MarketExchangePositionManager.GetAllMarketPlacePositions();
            // The idle view fades in when any exchange is paid with something other than a video
            // ad, or video ads are still allowed on the marketplace this episode; otherwise the
            // idle view keeps its current active state.
            var playerHasAnyExchanges = all.Any(position => position.From.Resource != ResourceType.VideoAdv);
            var limitNotExceeded = !AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(
                App.Advertising.EpisodeAdvPlacement.Marketplace);
            if (playerHasAnyExchanges || limitNotExceeded)
            {
                _idle.SetActive(true);
                _idleCanvasGroup.alpha = 0;
                // Alpha tweens from 0 to 1 over 2 seconds.
                DG.Tweening.DOTween.To(() => _idleCanvasGroup.alpha, (alpha) => _idleCanvasGroup.alpha = alpha, 1, 2);
            }
        }

        private void Close()
        {
            // The exchange is finished and saved before the icons hide, whether or not a reward
            // was given.
            MapManager.MarketExchangePositionManager.FinishExchange();
            SaveManager.PlayerSaveController.Save();
            SaveManager.MapSaveController.Save();
            StartCoroutine(WaitToClose());
        }
    }
}
