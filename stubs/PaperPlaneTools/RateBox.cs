// Stands in for the PaperPlaneTools rate box: showing the rate dialog is logged and counted; Rate() stands for the player pressing its rate button; its statistics are kept in PlayerPrefs.
using System;
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBoxSettings
    {
        public bool UseIOSReview;
    }

    public class RateBoxTextSettings
    {
        public string Title;
        public string Message;
        public string RateButtonTitle;
        public string PostponeButtonTitle;
        public string RejectButtonTitle;
    }

    public class RateBoxStatistics
    {
        public bool DialogIsRated
        {
            get => PlayerPrefs.GetInt("RateBox.DialogIsRated") == 1;
            set => PlayerPrefs.SetInt("RateBox.DialogIsRated", value ? 1 : 0);
        }
    }

    public class RateBox
    {
        private Action _onRate;

        public static RateBox Instance { get; } = new RateBox();

        public RateBoxStatistics Statistics { get; } = new RateBoxStatistics();
        public RateBoxTextSettings DefaultTextSettings { get; set; } = new RateBoxTextSettings();
        public string Url { get; private set; }
        public int ShownCount { get; private set; }

        public static string GetStoreUrl(string iosAppId, string androidPackageName) => "market://details?id=" + androidPackageName;

        public void Init(string rateUrl, object conditions = null, RateBoxTextSettings textSettings = null, RateBoxSettings settings = null)
        {
            Url = rateUrl;
            DefaultTextSettings = textSettings ?? DefaultTextSettings;
        }

        public void ForceShow(Action onRate = null)
        {
            ShownCount++;
            _onRate = onRate;
            var t = DefaultTextSettings;
            Debug.Log("[RateBox] shown: " + t.Title + " / " + t.Message + " [" + t.RateButtonTitle + "] [" + t.PostponeButtonTitle + "]" +
                      (t.RejectButtonTitle == null ? string.Empty : " [" + t.RejectButtonTitle + "]"));
        }

        public void Rate()
        {
            Debug.Log("[RateBox] rated: " + Url);
            Statistics.DialogIsRated = true;
            Application.OpenURL(Url);
            _onRate?.Invoke();
        }
    }
}
