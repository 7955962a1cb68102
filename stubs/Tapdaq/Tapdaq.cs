// Stands in for the Tapdaq ads SDK: a config loads, rewarded videos load and are available; showing one logs it, then validates its reward and closes on the frame loop, and the next one loads.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace Tapdaq
{
    public class TDAdEvent
    {
        public TDAdEvent(string adType, string tag, string message)
        {
            this.adType = adType;
            this.tag = tag;
            this.message = message;
        }

        public string adType { get; }
        public string tag { get; }
        public string message { get; }
    }

    public class TDVideoReward
    {
        public TDVideoReward(string tag)
        {
            this.tag = tag;
        }

        public string tag { get; }
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        public static event Action<TDAdEvent> AdAvailable;
        public static event Action<TDAdEvent> AdNotAvailable;
        public static event Action<TDAdEvent> AdClosed;
        public static event Action<TDVideoReward> RewardVideoValidated;

        internal static void ConfigLoaded() => TapdaqConfigLoaded?.Invoke();
        internal static void Available(TDAdEvent e) => AdAvailable?.Invoke(e);
        internal static void NotAvailable(TDAdEvent e) => AdNotAvailable?.Invoke(e);
        internal static void Closed(TDAdEvent e) => AdClosed?.Invoke(e);
        internal static void Validated(TDVideoReward e) => RewardVideoValidated?.Invoke(e);
    }

    public static class AdManager
    {
        private const string RewardAd = "REWARD_AD";
        private static readonly HashSet<string> Loaded = new HashSet<string>();
        public static readonly List<string> ShownRewardVideos = new List<string>();

        public static void Init()
        {
            Debug.Log("[Tapdaq] Init");
            PluginRunner.Post(TDCallbacks.ConfigLoaded);
        }

        public static void LoadRewardedVideo(string tag)
        {
            Debug.Log("[Tapdaq] LoadRewardedVideo " + tag);
            PluginRunner.Post(() =>
            {
                Loaded.Add(tag);
                TDCallbacks.Available(new TDAdEvent(RewardAd, tag, "rewarded video loaded"));
            });
        }

        public static bool IsRewardedVideoReady(string tag) => Loaded.Contains(tag);

        public static void ShowRewardVideo(string tag)
        {
            if (!Loaded.Remove(tag))
            {
                Debug.Log("[Tapdaq] ShowRewardVideo " + tag + ": no video loaded");
                PluginRunner.Post(() => TDCallbacks.NotAvailable(new TDAdEvent(RewardAd, tag, "no video loaded")));
                return;
            }
            Debug.Log("[Tapdaq] ShowRewardVideo " + tag + ": shown, reward validated");
            ShownRewardVideos.Add(tag);
            PluginRunner.Post(() =>
            {
                TDCallbacks.Validated(new TDVideoReward(tag));
                TDCallbacks.Closed(new TDAdEvent(RewardAd, tag, "closed"));
                LoadRewardedVideo(tag);
            });
        }
    }
}
