/*
 * Tracks the Unix timestamps of recent views for one ad placement and persists them as a JSON
 * array in PlayerPrefs under a per-placement key. A placement is over its limit while the cooldown
 * since the newest view runs, or when the count of views inside the rolling window reaches the
 * allowed count. InitializeWatchStatistic should run before the checks to restore saved views.
 * Each recorded view prunes expired entries and rewrites the stored array.
 */
using System.Collections.Generic;
using System.Linq;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.App.Advertising {
    public class AdvPlacementState {
        private const int DefaultWatchPeriodInMinutes = 1440;
        private const int DefaultVideosCount = 5;
        private const int DefaultCooldown = 0;

        private readonly int _availableWatchPeriodInMinutes;
        private readonly int _availableVideosCount;
        private readonly string _playerPrefsAdvWatchStatKey;
        private readonly int _cooldown;

        private List<int> _watchStatistic = new List<int>();

        public bool IsFeatureEnabled { get; private set; }

        public AdvPlacementState(string watchKey, bool isFeatureEnabled = true, 
            int availableVideosCount = DefaultVideosCount, 
            int availableWatchPeriodInMinutes = DefaultWatchPeriodInMinutes,
            int cooldown = DefaultCooldown) {
            _playerPrefsAdvWatchStatKey = watchKey;
            IsFeatureEnabled = isFeatureEnabled;
            _availableVideosCount = availableVideosCount;
            // A period of zero falls back to 1440 minutes, so a zero from settings does not make
            // every view expire at once.
            _availableWatchPeriodInMinutes =
                availableWatchPeriodInMinutes == 0 ? DefaultWatchPeriodInMinutes : availableWatchPeriodInMinutes;
            _cooldown = cooldown;
        }

        /// <summary>
        /// Fills the window with as many current timestamps as the limit allows, so the placement
        /// reads as exhausted until the window rolls over.
        /// </summary>
        public void SetWatchStatisticToMaxLimit() {
            _watchStatistic.Clear();
            for (int i = 0; i < _availableVideosCount; i++) {
                IncrementWatchStatistic();
            }
        }

        private void UpdateWatchStatisticList() {
            // Timestamps are in seconds, so the minute period is multiplied by 60; entries at or
            // before the cutoff are dropped.
            var hoursAgo = CurrentUnixTimestamp() - _availableWatchPeriodInMinutes * 60;
            _watchStatistic = _watchStatistic.FindAll(x => x > hoursAgo);
        }

        public void ClearWatchStatistic() {
            PlayerPrefs.DeleteKey(_playerPrefsAdvWatchStatKey);
            _watchStatistic.Clear();
        }

        public void IncrementWatchStatistic() {
            _watchStatistic.Add(CurrentUnixTimestamp());
            SaveWatchStatistic();
        }

        private void SaveWatchStatistic() {
            UpdateWatchStatisticList();

            var json = new JSONObject(JSONObject.Type.ARRAY);
            _watchStatistic.ForEach(x => json.Add(x));

            PlayerPrefs.SetString(_playerPrefsAdvWatchStatKey, json.ToString());
        }

        public void InitializeWatchStatistic() {
            if (!PlayerPrefs.HasKey(_playerPrefsAdvWatchStatKey)) {
                return;
            }
            
            var json = new JSONObject(PlayerPrefs.GetString(_playerPrefsAdvWatchStatKey));

            if (!json.IsArray) {
                return;
            }

            json.list.ForEach(x => _watchStatistic.Add((int) x.i));
            UpdateWatchStatisticList();
        }

        public int GetTimeToNextFreeAdv() {
            var cooldownTimeLeft = GetCooldownTimeLeft();
            if (cooldownTimeLeft > 0) {
                return cooldownTimeLeft;
            }

            if (_watchStatistic.Count == 0) {
                return 0;
            }

            var minTime = _watchStatistic.Min();
            // Example: period 1440 minutes and oldest view 3600 seconds ago gives 86400 - 3600 =
            // 82800 seconds until that view leaves the window.
            return Mathf.Max(0, _availableWatchPeriodInMinutes * 60 - (CurrentUnixTimestamp() - minTime));
        }

        public bool IsVideoAdvLimitExceeded() {
            if (GetCooldownTimeLeft() > 0) {
                return true;
            }

            UpdateWatchStatisticList();
            return _watchStatistic.Count >= _availableVideosCount;
        }

        private int GetCooldownTimeLeft() {
            if (_watchStatistic.Count == 0) {
                return 0;
            }

            var maxTime = _watchStatistic.Max();
            // Example: a 5-minute cooldown with the last view 120 seconds ago gives 300 - 120 =
            // 180 seconds left; a zero cooldown yields 0.
            return Mathf.Max(0, _cooldown * 60 - (CurrentUnixTimestamp() - maxTime));
        }
    }
}
