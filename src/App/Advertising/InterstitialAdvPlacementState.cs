/*
 * Adds a level gate to a placement's rolling view limit, so an interstitial shows only when it is
 * enabled, under its limit and past a minimum level.
 */
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.App.Advertising {
    public class InterstitialAdvPlacementState : AdvPlacementState {
        private readonly int _availableFromLevel;

        public InterstitialAdvPlacementState(string watchKey, InterstitialAdvSettings advSettings) 
            : base(watchKey, advSettings.IsEnabled, advSettings.AvailableCount, advSettings.RefreshPeriod, advSettings.Cooldown) {
            _availableFromLevel = advSettings.AvailableFromLevel;
        }

        public bool IsLevelRequirementMet() {
            // The comparison is strict: with AvailableFromLevel 5, the last opened house id must
            // be 6 or higher.
            return MapManager.GetLastOpenedHouseId() > _availableFromLevel;
        }

        public bool CanBeShowed() {
            Debug.LogFormat("CanBeShowed() IsFeatureEnabled = {0}, IsVideoAdvLimitExceeded() = {1}, IsLevelRequirementMet() = {2}", 
                IsFeatureEnabled, IsVideoAdvLimitExceeded(), IsLevelRequirementMet());

            return IsFeatureEnabled && !IsVideoAdvLimitExceeded() && IsLevelRequirementMet();
        }
    }
}
