/*
 * Fills the settings modal each time it is opened, showing the game version and support id and
 * wiring the close, achievements and leaderboard buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Settings
{
    using App.Achievments;
    using App.LeaderBoard;
    using App.Server.Managers;
    using FMODUnity;
    using Shared.Scripts.Panels;

    public class SettingsModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private TextMeshProUGUI _versionText;
        [SerializeField] private TextMeshProUGUI _supportIdText;
        [SerializeField] private Button _achievments;
        [SerializeField] private Button _leaderboard;

        public void Init()
        {
            // Formats as bundle version then build number in parentheses, for example 1.4.0 and 52
            // give "1.4.0 (52)".
            _versionText.text = Shared.Scripts.Game.GameVersion.BundleVersion + " (" +
                                Shared.Scripts.Game.GameVersion.BuildNumber + ")";

            string supportId = RequestsManager.Instance.LocalDataManager.GetSupportId();
            // A null or empty support id shows as "-".
            _supportIdText.text = string.IsNullOrEmpty(supportId) ? "-" : supportId;

            // Init runs on every open, so each button's listeners are cleared first to keep
            // exactly one handler per click.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                // Plays the click sound before closing.
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close(true);
            });

            _achievments.onClick.RemoveAllListeners();
            _achievments.onClick.AddListener(OpenAchievments);
            _leaderboard.onClick.RemoveAllListeners();
            _leaderboard.onClick.AddListener(() => { LeaderBoardManager.Instance.ShowLeaderBordUi(); });
        }

        private void OpenAchievments()
        {
            AchievmentsManager.Instance.ShowAchievmentsUi();
        }
    }
}
