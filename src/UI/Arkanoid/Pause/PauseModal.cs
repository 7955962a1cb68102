/*
 * Pause dialog whose Init wires three buttons: going to the map cancels replay recording before
 * leaving the level, while close and resume each play a click sound and close the panel, passing
 * false and true respectively to Close.
 */
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.Replay;
using Welvalin.Music;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Pause
{
    using Level = Welvalin.Arkanoid.Level;

    public class PauseModal : ModalPanel
    {
        [SerializeField]
        private Button _closeButton;
        
        [SerializeField]
        private Button _goToMapButton;

        [SerializeField]
        private Button _resumeButton;
        
        private Level _level;
        
        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        private ReplayController _replayController;

        private ReplayController ReplayController =>
            _replayController ?? (_replayController = FindObjectOfType<ReplayController>());
        
        /// <summary>
        /// Listeners are cleared before being added, so calling Init every time the panel opens
        /// never stacks duplicate handlers.
        /// </summary>
        public void Init()
        {
            _goToMapButton.onClick.RemoveAllListeners();
            _goToMapButton.onClick.AddListener(() =>
            {
                MusicController.PlayButtonClickedSound();
                // Recording is cancelled before GoToMap runs.
                ReplayController.ReplayManager.CancelRecording();
                Level.GoToMap();
            });
            
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                MusicController.PlayButtonClickedSound();
                Close(false);
            });
            
            _resumeButton.onClick.RemoveAllListeners();
            _resumeButton.onClick.AddListener(() =>
            {
                MusicController.PlayButtonClickedSound();
                Close(true);
            });
        }
    }
}
