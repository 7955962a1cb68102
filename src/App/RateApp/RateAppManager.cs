/*
 * Shows a localized rate-the-app dialog through PaperPlaneTools.RateBox when one of a fixed set of
 * game conditions fires. Initialize first sets up the box and copies the player's saved rated flag
 * into the box statistics. Then, unless the dialog is already rated, it builds the conditions and
 * registers a callback on each one not yet done. The callback builds text settings for that
 * condition and force-shows the dialog, and clicking rate records the rating on the player.
 */
using I2.Loc;
using Welvalin.App.RateApp.Conditions;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using UnityEngine.Purchasing;

namespace Welvalin.App.RateApp
{
    public class RateAppManager : AbstractGameManager
    {
        private IRateAppCondition[] _conditions;
        
        protected override void Initialize()
        {
           // Must run before the DialogIsRated check so that a rating already stored on the player
           // counts here.
           InitializeRateBox();
           if (PaperPlaneTools.RateBox.Instance.Statistics.DialogIsRated)
               return;
           GenerateConditions();
           RegisterConditions();
        }

        private void RegisterConditions()
        {
            if (_conditions == null)
                return;
            for (var i = 0; i < _conditions.Length; i++)
            {
                // Conditions already done get no callback, so they cannot trigger the dialog
                // again.
                if (_conditions[i].IsDone())
                    continue;
                _conditions[i].Register(OnConditionHappened);
            }
        }

        private void OnConditionHappened(IRateAppCondition rateAppCondition)
        {
            // Checked again on each event because the player may have rated after registration.
            if (PaperPlaneTools.RateBox.Instance.Statistics.DialogIsRated)
                return;
            PaperPlaneTools.RateBox.Instance.DefaultTextSettings = GetTextSettings(rateAppCondition.ShowRejectRateButton);
            PaperPlaneTools.RateBox.Instance.ForceShow(OnRateButtonClicked);
        }

        private void InitializeRateBox()
        {
            var box = PaperPlaneTools.RateBox.Instance;
            var url = PaperPlaneTools.RateBox.GetStoreUrl(Config.ItunesAppId, Config.AndroidPackageName);
            var settings = new PaperPlaneTools.RateBoxSettings() {
                UseIOSReview = true
            };
            box.Init(url, null, null,settings);
            // Only ever sets the flag, so a player marked rated in game data stays rated in the
            // box.
            if (Player.IsRatedApp && !PaperPlaneTools.RateBox.Instance.Statistics.DialogIsRated)
            {
                PaperPlaneTools.RateBox.Instance.Statistics.DialogIsRated = true;
            }
        }

        private PaperPlaneTools.RateBoxTextSettings GetTextSettings(bool includeRejectButton)
        {
            return new PaperPlaneTools.RateBoxTextSettings {
                Title = ScriptLocalization.Main.rate_app_popup_title,
                Message = ScriptLocalization.Main.rate_app_popup_message,
                RateButtonTitle = ScriptLocalization.Main.rate_app_popup_rate_button,
                PostponeButtonTitle = ScriptLocalization.Main.rate_app_popup_later_button,
                RejectButtonTitle = (includeRejectButton) ? ScriptLocalization.Main.rate_app_popup_reject_button : null
            };
        }

        private void OnRateButtonClicked()
        {
            Player.SetAppRated();
        }

        private void GenerateConditions()
        {
            _conditions = new IRateAppCondition[]
            {
                new ChestOpenedFirstTimeCondition(),
                new AfterFirstTimeBossWinCondition(),
            };
        }
    }
}
