/*
 * Drives the replay button and the recording label from level phase changes and ReplayManager
 * events. When recording is not supported, both stay hidden and nothing is subscribed. The button
 * shows only during SelectBall while not recording, and clicking it starts a recording. After a
 * click, it pauses a running game when the app goes to the background and undoes only that pause
 * on return.
 */
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Arkanoid.Replay
{
    public class ReplayController : MonoBehaviour
    {
        [SerializeField]
        private Button _replayButton;
        [SerializeField]
        private Transform _recordingLabel;

        private Level _level;
        private bool _gameWasPaused;
        private bool _replayButtonWasClicked;

        public ReplayManager ReplayManager { get; private set; }

        /// <summary>
        /// Looks up the Level lazily on first use and caches it.
        /// </summary>
        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        private void OnEnable()
        {
            // Taken from the same GameObject on each enable; OnDisable depends on it having been
            // set here.
            ReplayManager = GetComponent<ReplayManager>();

            // Hidden before the support check, so unsupported platforms never show either element.
            HideReplayButtonAndLabel();
            
            if (!ReplayManager.IsSupported())
            {
                return;
            }

            // Clearing listeners first stops a re-enable from attaching the click handler twice.
            _replayButton.onClick.RemoveAllListeners();
            _replayButton.onClick.AddListener(ReplayButtonClickHandler);

            ReplayManager.OnRecordingStarted += ReplayManagerOnOnRecordingStarted;
            ReplayManager.OnRecordingStopped += ReplayManagerOnOnRecordingStopped;
            ReplayManager.OnRecordingError += ReplayManagerOnOnRecordingError;

            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        private void OnDisable()
        {
            // Matches the early return in OnEnable, so handlers are removed only where they were
            // added.
            if (!ReplayManager.IsSupported())
            {
                return;
            }

            ReplayManager.OnRecordingStarted -= ReplayManagerOnOnRecordingStarted;
            ReplayManager.OnRecordingStopped -= ReplayManagerOnOnRecordingStopped;
            ReplayManager.OnRecordingError -= ReplayManagerOnOnRecordingError;

            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
        }

        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            // E.g. entering SelectBall with no recording shows the button; any other phase, or an
            // active recording, hides it.
            var isActive = (levelPhase == LevelPhase.SelectBall && !ReplayManager.IsRecording());
            _replayButton.gameObject.SetActive(isActive);
        }

        private void ReplayManagerOnOnRecordingError(string s)
        {
            Debug.Log($"ReplayKit recording error: {s}");

            // An error is handled like a stop, hiding both the button and the label.
            ReplayManagerOnOnRecordingStopped();
        }

        private void ReplayManagerOnOnRecordingStarted()
        {
            _replayButton.gameObject.SetActive(false);
            _recordingLabel.gameObject.SetActive(true);
        }

        private void ReplayManagerOnOnRecordingStopped()
        {
            HideReplayButtonAndLabel();
        }

        private void HideReplayButtonAndLabel()
        {
            _replayButton.gameObject.SetActive(false);
            _recordingLabel.gameObject.SetActive(false);
        }

        private void ReplayButtonClickHandler()
        {
            // Turns on the pause handling in OnApplicationPause; it is never cleared afterwards.
            _replayButtonWasClicked = true;
            _replayButton.gameObject.SetActive(false);

            if (!ReplayManager.IsRecording())
            {
                ReplayManager.StartRecording();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!_replayButtonWasClicked)
            {
                return;
            }

            if (pauseStatus)
            {
                // Only an active, unpaused game is paused, so a game the player paused themselves
                // is not unpaused later.
                if (Level.LevelPhase != LevelPhase.Game || Level.Paused)
                {
                    return;
                }
                Level.Pause();
                _gameWasPaused = true;
            }
            else
            {
                // _gameWasPaused makes sure only a pause made here is undone.
                if (_gameWasPaused)
                {
                    Level.Unpause();
                    _gameWasPaused = false;
                }
            }
        }
    }
}
