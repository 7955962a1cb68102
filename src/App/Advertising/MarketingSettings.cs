/*
 * Serializable marketing configuration: global options plus per-placement arrays for level,
 * episode and interstitial ads, each matched to a placement by its enum field.
 */
using System;
using Welvalin.App.Advertising.Interfaces;

namespace Welvalin.App.Advertising {
    [Serializable]
    public class MarketingSettings {
        public int NumberOfLoosesToSkipLevel;
        public LevelAdvSettings[] LevelAdvSettings;
        public EpisodeAdvSettings[] EpisodeAdvSettings;
        public InterstitialAdvSettings[] InterstitialAdvSettings;
    }

    [Serializable]
    public class BaseAdvSettings {
        public static int DefaultRefreshPeriod = 1440;

        public bool IsEnabled;
        public int AvailableCount;
        /// <summary>
        /// Minutes of the rolling window, where zero falls back to 1440 in AdvPlacementState;
        /// Cooldown is also in minutes.
        /// </summary>
        public int RefreshPeriod;
        public int Cooldown;
    }

    [Serializable]
    public class LevelAdvSettings : BaseAdvSettings {
        public AdvTypeOnLevel LevelAdvPlacement;
        /// <summary>
        /// Caps rewarded views of this placement within a single level.
        /// </summary>
        public int MaxCountPerLevel;
    }

    [Serializable]
    public class EpisodeAdvSettings : BaseAdvSettings {
        public EpisodeAdvPlacement EpisodeAdvPlacement;
    }

    [Serializable]
    public class InterstitialAdvSettings : BaseAdvSettings {
        public InterstitialType InterstitialType;
        public int AvailableFromLevel;
    }
}
