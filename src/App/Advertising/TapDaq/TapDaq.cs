/*
 * Wraps the Tapdaq SDK's rewarded-video placement behind IAdvertisingPlatform. Init starts the SDK
 * and subscribes to its events: a loaded configuration triggers a load of the placement, and the
 * available and not-available events flip a flag that IsReady combines with the SDK's own ready
 * check. Show pauses FMOD audio and stores the caller's callbacks, then either shows the video or
 * finishes at once, reports failure and requests a reload. Validation and close events both route
 * to OnFinished, which resumes audio and runs the after-show callback once. Only validation runs
 * the success callback, and interstitials always report failure.
 */
using System;
using FMODUnity;
using Welvalin.App.Advertising.Interfaces;
using Tapdaq;
using UnityEngine;

namespace Welvalin.App.Advertising.TapDaq
{
    public class TapDaq : IAdvertisingPlatform
    {
        /// <summary>
        /// Kept from Show until OnFinished runs it; it is nulled after the call, so when validation
        /// and close both finish the same ad it runs only once.
        /// </summary>
        private System.Action _onAfterShowAdv;
        /// <summary>
        /// Stored only when a video is actually shown; only OnRewardVideoValidated invokes and
        /// clears it, and a close event leaves it untouched.
        /// </summary>
        private System.Action _successCallback;

        private const string PlacementTag = "rewarded_video";

        /// <summary>
        /// Mirrors the latest availability event for this placement; it starts false, so IsReady
        /// stays false until an AdAvailable event arrives.
        /// </summary>
        private bool _isAvailable;
        
        public TapDaq() { }

        /// <summary>
        /// Each call adds one more subscription to every event, so the handlers run once per call
        /// made.
        /// </summary>
        public void Init()
        {
            AdManager.Init();

            TDCallbacks.TapdaqConfigLoaded += LoadConfig;
            TDCallbacks.RewardVideoValidated += OnRewardVideoValidated;
            TDCallbacks.AdClosed += OnAdClosed;
            TDCallbacks.AdNotAvailable += OnAdNotAvailable;
            TDCallbacks.AdAvailable += OnAdAvailable;
        }

        public bool IsReady()
        {
            return _isAvailable && AdManager.IsRewardedVideoReady(PlacementTag);
        }

        private void LoadConfig()
        {
            ReloadAdv();
            
            Debug.Log($"[Advertising]: Tapdaq configuration loaded");
        }

        /// <summary>
        /// Events for other ad types or placement tags are ignored, so they never change
        /// availability.
        /// </summary>
        private void OnAdNotAvailable(TDAdEvent e)
        {
            if (e.adType == "REWARD_AD" && e.tag == PlacementTag)
            {
                _isAvailable = false;
                
                Debug.Log($"[Advertising]: OnAdNotAvailable");
                Debug.Log($"[Advertising]: {e.message}");
            }
        }

        private void OnAdAvailable(TDAdEvent e)
        {
            if (e.adType == "REWARD_AD" && e.tag == PlacementTag)
            {
                Debug.Log($"[Advertising]: OnAdAvailable");
                
                _isAvailable = true;
            }
        }

        /// <summary>
        /// onBeforeShowAdv runs and audio is paused before readiness is checked, so the failure
        /// branch must undo both: Cancel resumes audio and runs onAfterShowAdv, then failedCallback
        /// runs, then a reload is requested. onBeforeShowAdv is called without a null check.
        /// </summary>
        public void Show(System.Action onBeforeShowAdv, System.Action onAfterShowAdv, System.Action successCallback, System.Action failedCallback = null)
        {
            onBeforeShowAdv();
                
            RuntimeManager.PauseAllEvents(true);
            RuntimeManager.LowlevelSystem.mixerSuspend();
                
            if (IsReady())
            {
                AdManager.ShowRewardVideo(PlacementTag);

                _onAfterShowAdv = onAfterShowAdv;
                _successCallback = successCallback;
            }
            else
            {
                // Stored before Cancel so that OnFinished can find it and invoke it.
                _onAfterShowAdv = onAfterShowAdv;
                Cancel();
                failedCallback?.Invoke();
                    
                ReloadAdv();
            }
        }
        
        /// <summary>
        /// The placement type is not used; every placement shows the same rewarded video.
        /// </summary>
        public void Show(EpisodeAdvPlacement advPlacementType,
                         System.Action    onBeforeShowAdv,
                         System.Action    onAfterShowAdv,
                         System.Action    successCallback,
                         System.Action    failedCallback = null)
        {
            Show(onBeforeShowAdv, onAfterShowAdv, successCallback, failedCallback);
        }

        /// <summary>
        /// Left empty because this platform registers no interstitial callbacks.
        /// </summary>
        public void InitIntersticialCallbacks(System.Action onStart, System.Action onFinish) { }

        /// <summary>
        /// Finishing comes first, so audio is resumed and the after-show callback runs before the
        /// success callback.
        /// </summary>
        private void OnRewardVideoValidated(TDVideoReward videoReward)
        {
            OnFinished();
                
            if (_successCallback != null)
            {
                _successCallback();

                _successCallback = null;
            }
        }

        private void OnAdClosed(TDAdEvent videoReward) => OnFinished();

        /// <summary>
        /// Undoes the audio pause from Show and is shared by the validated, closed and cancelled
        /// paths.
        /// </summary>
        private void OnFinished()
        {
            RuntimeManager.PauseAllEvents(false);
            RuntimeManager.LowlevelSystem.mixerResume();
                
            if (_onAfterShowAdv != null)
            {
                _onAfterShowAdv();

                _onAfterShowAdv = null;
            }
        }

        public void Cancel() => OnFinished();

        public void ReloadAdv() => AdManager.LoadRewardedVideo(PlacementTag);

        public bool ShowIntersitial(InterstitialType interstitialType, Action onAdClosed)
        {
            Debug.LogError("Interstitial adv not implementet for TapDaq.");
            
            return false;
        }
    }
}
