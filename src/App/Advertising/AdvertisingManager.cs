/*
 * Coordinates rewarded videos and interstitials over one advertising platform. Marketing settings
 * become per-placement AdvPlacementState objects for level, episode and interstitial placements,
 * each keeping its own view history. Show requests wrap the caller's callbacks. A touch blocker
 * and the _isAdvShowing flag bracket the ad. On success, view counts are recorded and a
 * RewardedVideoWatchedMessage is enqueued. Per-level counts are reset by OnLevelEnter.
 * Interstitials are triggered by messages: after a level-complete reward is taken, and when the
 * app resumes from pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.App.Advertising.Interfaces;
using Welvalin.App.Advertising.TapDaq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.App.Advertising {
    public class AdvertisingManager {
        public const string AdvLogPrefix = "[Advertising]: ";

        public IAdvertisingPlatform AdvPlayform { get; private set; }

        /// <summary>
        /// True while an ad is on screen; it is set both by the interstitial hooks and by the
        /// rewarded wrappers, and it keeps interstitials from starting over another ad.
        /// </summary>
        private bool _isAdvShowing;

        /// <summary>
        /// Rewarded views per placement within the current level; an absent key means none yet.
        /// </summary>
        private readonly Dictionary<AdvTypeOnLevel, int> _advShowedOnLevel = new Dictionary<AdvTypeOnLevel, int>();
        private readonly Dictionary<AdvTypeOnLevel, AdvPlacementState> _levelAdvState = new Dictionary<AdvTypeOnLevel, AdvPlacementState>();
        private readonly Dictionary<EpisodeAdvPlacement, AdvPlacementState> _episodeAdvSettings = new Dictionary<EpisodeAdvPlacement, AdvPlacementState>();
        private readonly Dictionary<InterstitialType, InterstitialAdvPlacementState> _interstitialAdvSettings = new Dictionary<InterstitialType, InterstitialAdvPlacementState>();

        /// <summary>
        /// The platform is initialized before settings are applied; its interstitial hooks only
        /// toggle _isAdvShowing.
        /// </summary>
        public AdvertisingManager(MarketingSettings marketingSettings) {
            AdvPlayform = AdvPlatformFactory.Create();

            AdvPlayform.Init();
            AdvPlayform.InitIntersticialCallbacks(() => _isAdvShowing = true, () => _isAdvShowing = false);

            ReinitMarketingSettings(marketingSettings);

            MessagingSystem.Instance.AddListener(MessageType.RewardTakenFromLevelComplete, OnRewardTakenFromLevelComplete);
            MessagingSystem.Instance.AddListener(MessageType.OnApplicationPause, OnApplicationPause);
        }

        /// <summary>
        /// Rebuilds every placement state from scratch, then reloads saved views, so a repeat call
        /// discards in-memory counts and rereads PlayerPrefs. Keys are the enum name plus AdvStat,
        /// so SpellWall gives SpellWallAdvStat.
        /// </summary>
        public void ReinitMarketingSettings(MarketingSettings marketingSettings) {
            _levelAdvState.Clear();
            foreach (var levelAdvPlacement in EnumUtils.GetValues<AdvTypeOnLevel>()) {

                var levelAdvSettings = marketingSettings.LevelAdvSettings == null
                    ? null
                    : marketingSettings.LevelAdvSettings.FirstOrDefault(x => x.LevelAdvPlacement == levelAdvPlacement);

                var levelKeyName = levelAdvPlacement + "AdvStat";

                // A placement with no matching entry falls back to enabled, five views per 1440
                // minutes and no cooldown.
                var levelState = levelAdvSettings != null
                    ? new AdvPlacementState(levelKeyName, levelAdvSettings.IsEnabled, levelAdvSettings.AvailableCount, levelAdvSettings.RefreshPeriod, levelAdvSettings.Cooldown)
                    : new AdvPlacementState(levelKeyName);

                _levelAdvState.Add(levelAdvPlacement, levelState);
            }

            _episodeAdvSettings.Clear();
            foreach (var episodeAdvPlacement in EnumUtils.GetValues<EpisodeAdvPlacement>()) {
                var episodeAdvSettings = marketingSettings.EpisodeAdvSettings == null
                    ? null
                    : marketingSettings.EpisodeAdvSettings.FirstOrDefault(x => x.EpisodeAdvPlacement == episodeAdvPlacement);

                var episodeKeyName = episodeAdvPlacement + "AdvStat";

                var episodeState = episodeAdvSettings != null
                    ? new AdvPlacementState(episodeKeyName, episodeAdvSettings.IsEnabled, episodeAdvSettings.AvailableCount, episodeAdvSettings.RefreshPeriod, episodeAdvSettings.Cooldown)
                    : new AdvPlacementState(episodeKeyName);

                _episodeAdvSettings.Add(episodeAdvPlacement, episodeState);
            }

            _interstitialAdvSettings.Clear();
            foreach (var interstitial in EnumUtils.GetValues<InterstitialType>()) {

                var interstitialAdvSettings = marketingSettings.InterstitialAdvSettings == null
                    ? null
                    : marketingSettings.InterstitialAdvSettings.FirstOrDefault(x => x.InterstitialType == interstitial);

                var interstitialKeyName = interstitial + "AdvStat";

                // Interstitial state takes the matched settings entry, including the minimum level
                // it applies from.
                var interstitialState = new InterstitialAdvPlacementState(interstitialKeyName, interstitialAdvSettings);

                _interstitialAdvSettings.Add(interstitial, interstitialState);
            }
            InitializeWatchStatistic();
        }

        /// <summary>
        /// With nothing loaded, the request ends after asking for a reload and no callback fires,
        /// so callers get neither success nor failure.
        /// </summary>
        private void ShowVideo(AdvCallbacks advCallbacks, Action<AdvCallbacks> startAdvAction) {
            if (!AdvPlayform.IsReady()) {
                AdvPlayform.ReloadAdv();
                return;
            }

            // The caller's callbacks are captured before being replaced so the wrappers can still
            // call them; the touch blocker goes up before and down after the ad, and the flag is
            // cleared last.
            var beforeShowAdv = advCallbacks.BeforeShowAdv;
            advCallbacks.BeforeShowAdv = () => {
                _isAdvShowing = true;
                PanelsManager.Instance.SetTouchBlockerEnabled(true, 5f);
                if (beforeShowAdv != null) {
                    beforeShowAdv();
                }
            };
            var afterShowAdv = advCallbacks.AfterShowAdv;
            advCallbacks.AfterShowAdv = () => {
                PanelsManager.Instance.SetTouchBlockerEnabled(false, 5f);
                if (afterShowAdv != null) {
                    afterShowAdv();
                }
                _isAdvShowing = false;
            };

            startAdvAction(advCallbacks);
        }

        private void StartAdv(AdvCallbacks advCallbacks) {
            AdvPlayform.Show(advCallbacks.BeforeShowAdv, advCallbacks.AfterShowAdv, advCallbacks.OnSuccessShowed, advCallbacks.OnFailed);
        }

        private void StartAdv(EpisodeAdvPlacement advPlacementType, AdvCallbacks advCallbacks) {
            AdvPlayform.Show(advPlacementType, advCallbacks.BeforeShowAdv, advCallbacks.AfterShowAdv, advCallbacks.OnSuccessShowed, advCallbacks.OnFailed);
        }

        /// <summary>
        /// On success a level view is counted twice. The per-level counter caps views within one
        /// level, and the placement's rolling history caps views over time. Both are updated before
        /// the caller's success callback runs, whereas the episode variant runs that callback
        /// first.
        /// </summary>
        public void ShowVideoOnLevel(AdvCallbacks advCallbacks, AdvTypeOnLevel advPlacement) {
            var onSuccessShowed = advCallbacks.OnSuccessShowed;
            advCallbacks.OnSuccessShowed = () => {
                MarkVideoAdvOnLevelAsViewed(advPlacement);

                var advPlacementState = _levelAdvState[advPlacement];
                advPlacementState.IncrementWatchStatistic();

                if (onSuccessShowed != null) {
                    onSuccessShowed();
                }

                MessagingSystem.Instance.EnqueueMessage(new RewardedVideoWatchedMessage());
            };

            ShowVideo(advCallbacks, StartAdv);
        }

        public void ShowVideoOnEpisode(AdvCallbacks advCallbacks, EpisodeAdvPlacement episodeAdvPlacementType) {
            var onSuccessShowed = advCallbacks.OnSuccessShowed;
            advCallbacks.OnSuccessShowed = () => {
                if (onSuccessShowed != null) {
                    onSuccessShowed();
                }

                var episodeAdvState = _episodeAdvSettings[episodeAdvPlacementType];
                episodeAdvState.IncrementWatchStatistic();

                MessagingSystem.Instance.EnqueueMessage(new RewardedVideoWatchedMessage());
            };

            // The lambda binds the placement so ShowVideo can start the episode-specific Show
            // overload with the wrapped callbacks.
            ShowVideo(advCallbacks, (AdvCallbacks advCallbacksParam) => { StartAdv(episodeAdvPlacementType, advCallbacksParam); });
        }

        /// <summary>
        /// Exhausts and saves every placement's rolling limit, leaving per-level counters
        /// untouched.
        /// </summary>
        public void SetWatchStatisticToMaxLimit() {
            foreach (var keyValuePair in _levelAdvState) {
                keyValuePair.Value.SetWatchStatisticToMaxLimit();
            }

            foreach (var keyValuePair in _episodeAdvSettings) {
                keyValuePair.Value.SetWatchStatisticToMaxLimit();
            }

            foreach (var keyValuePair in _interstitialAdvSettings) {
                keyValuePair.Value.SetWatchStatisticToMaxLimit();
            }
        }

        /// <summary>
        /// Call on entering a level so each level starts with zero per-level views.
        /// </summary>
        public void OnLevelEnter() {
            _advShowedOnLevel.Clear();
        }

        /// <summary>
        /// Without level settings, only one view per placement per level is allowed and the rolling
        /// limit is not checked. With settings, both MaxCountPerLevel and the rolling limit must
        /// pass. Example: MaxCountPerLevel 2 and two views this level gives 2 &gt;= 2, which blocks
        /// further views.
        /// </summary>
        public bool CanViewVideoAdvOnLevel(AdvTypeOnLevel advTypeOnLevel) {
            // Settings are read through MapManager.SettingsController rather than from the states
            // built by ReinitMarketingSettings.
            var levelAdvSettings = MapManager.SettingsController.MarketingSettings.LevelAdvSettings?.FirstOrDefault(x => x.LevelAdvPlacement == advTypeOnLevel);

            var isPlacementShowedOnLevel = _advShowedOnLevel.ContainsKey(advTypeOnLevel);

            if (levelAdvSettings == null) {
                return !isPlacementShowedOnLevel;
            }

            var isAdvLimitExceededOnLevel = isPlacementShowedOnLevel && _advShowedOnLevel[advTypeOnLevel] >= levelAdvSettings.MaxCountPerLevel;

            return !(isAdvLimitExceededOnLevel || IsVideoAdvLimitExceededOnLevel(advTypeOnLevel));
        }

        public bool CanViewVideoAdvOnLevel(SpellCategory spellCategory) {
            var advTypeOnLevel = GetAdvTypeBySpellCategory(spellCategory);
            return CanViewVideoAdvOnLevel(advTypeOnLevel);
        }

        private void MarkVideoAdvOnLevelAsViewed(AdvTypeOnLevel advTypeOnLevel) {
            if (_advShowedOnLevel.ContainsKey(advTypeOnLevel)) {
                _advShowedOnLevel[advTypeOnLevel] += 1;
            } else {
                _advShowedOnLevel[advTypeOnLevel] = 1;
            }
        }

        /// <summary>
        /// A placement with no state counts as exhausted, so it never shows.
        /// </summary>
        public bool IsVideoAdvLimitExceededOnLevel(AdvTypeOnLevel advPlacement) {
            AdvPlacementState levelState;
            var isLevelStateExists = _levelAdvState.TryGetValue(advPlacement, out levelState);
            if (!isLevelStateExists || levelState == null) {
                return true;
            }

            return levelState.IsVideoAdvLimitExceeded();
        }

        public bool IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement placementType) {
            AdvPlacementState episodeState;
            var isEpisodeStateExists = _episodeAdvSettings.TryGetValue(placementType, out episodeState);
            if (!isEpisodeStateExists || episodeState == null) {
                return true;
            }

            return episodeState.IsVideoAdvLimitExceeded();
        }

        /// <summary>
        /// A missing state counts as enabled, the opposite of the limit checks.
        /// </summary>
        public bool IsPlacementEnabledOnEpisode(EpisodeAdvPlacement episodeAdvPlacement) {
            AdvPlacementState episodeState;
            var isEpisodeStateExists = _episodeAdvSettings.TryGetValue(episodeAdvPlacement, out episodeState);
            if (!isEpisodeStateExists || episodeState == null) {
                return true;
            }

            return episodeState.IsFeatureEnabled;
        }

        /// <summary>
        /// These indexers throw KeyNotFoundException for a type without state, unlike the
        /// TryGetValue lookups above.
        /// </summary>
        public bool IsInterstitialEnabled(InterstitialType advType) {
            return _interstitialAdvSettings[advType].IsFeatureEnabled;
        }

        /// <summary>
        /// Returns the cooldown left if it is still running, otherwise the seconds until the oldest
        /// view leaves the window.
        /// </summary>
        public int GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel advType) {
            return _levelAdvState[advType].GetTimeToNextFreeAdv();
        }

        public int GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement placementType) {
            return _episodeAdvSettings[placementType].GetTimeToNextFreeAdv();
        }

        /// <summary>
        /// Maps the four spell categories to their level placements; any other category throws.
        /// </summary>
        public static AdvTypeOnLevel GetAdvTypeBySpellCategory(SpellCategory spellCategory) {
            switch (spellCategory) {
                case SpellCategory.Bombing:
                    return AdvTypeOnLevel.SpellBombing;
                case SpellCategory.Wall:
                    return AdvTypeOnLevel.SpellWall;
                case SpellCategory.SlowTime:
                    return AdvTypeOnLevel.SpellSlowTime;
                case SpellCategory.Earthshake:
                    return AdvTypeOnLevel.SpellEarthshake;
                default:
                    throw new ArgumentOutOfRangeException("spellCategory", spellCategory, null);
            }
        }

        private void InitializeWatchStatistic() {
            foreach (var keyValuePair in _levelAdvState) {
                keyValuePair.Value.InitializeWatchStatistic();
            }

            foreach (var keyValuePair in _episodeAdvSettings) {
                keyValuePair.Value.InitializeWatchStatistic();
            }

            foreach (var keyValuePair in _interstitialAdvSettings) {
                keyValuePair.Value.InitializeWatchStatistic();
            }
        }

        /// <summary>
        /// Deletes each placement's saved history along with its in-memory list.
        /// </summary>
        public void ClearWatchStatistic() {
            foreach (var keyValuePair in _levelAdvState) {
                keyValuePair.Value.ClearWatchStatistic();
            }

            foreach (var keyValuePair in _episodeAdvSettings) {
                keyValuePair.Value.ClearWatchStatistic();
            }

            foreach (var keyValuePair in _interstitialAdvSettings) {
                keyValuePair.Value.ClearWatchStatistic();
            }
        }

        private bool OnRewardTakenFromLevelComplete(IMessage message) {
            ShowInterstitial(InterstitialType.LevelCompleted);
            return false;
        }

        /// <summary>
        /// Skipped while another ad is showing, for paying players, or when the placement is
        /// disabled, over its limit or below its required level. The view is recorded only when the
        /// platform invokes the passed callback.
        /// </summary>
        private void ShowInterstitial(InterstitialType type) {
            Debug.Log("AdvManager::ShowInterstitial() _isAdvShowing = " + _isAdvShowing);

            if (_isAdvShowing) {
                return;
            }
            if (Player.IsPaying) {
                return;
            }

            var interstitialSettings = _interstitialAdvSettings[type];
            if (!interstitialSettings.CanBeShowed()) {
                return;
            }
            
            AdvPlayform.ShowIntersitial(type, () => {
                interstitialSettings.IncrementWatchStatistic();
            });
        }

        private bool OnApplicationPause(IMessage message) {
            var msg = (OnApplicationPauseMessage) message;
            Debug.Log("[Advertising]: AdvertisingManager: OnApplicationPause " + msg.IsPaused + ", _isAdvShowing = " + _isAdvShowing);
            // Only a resume (IsPaused false) triggers an interstitial, and not while an ad is
            // still marked as showing.
            if (!msg.IsPaused && !_isAdvShowing) {
                ShowInterstitial(InterstitialType.GameWaked);
            }
            return false;
        }
    }
}
