using System;

namespace Welvalin.App.Advertising.Interfaces
{
    public interface IAdvertisingPlatform
    {
        void Init();

        void InitIntersticialCallbacks(Action onStart, Action onFinish);

        bool IsReady();

        void ReloadAdv();

        void Show(Action onBeforeShowAdv, Action onAfterShowAdv, Action successCallback, Action failedCallback = null);

        void Show(EpisodeAdvPlacement advPlacementType, Action onBeforeShowAdv, Action onAfterShowAdv,
            Action successCallback, Action failedCallback = null);

        bool ShowIntersitial(InterstitialType interstitialType, Action onAdClosed);
    }
}
