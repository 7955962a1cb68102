/*
 * Controls the in-level pause button and opens the pause panel. The button is hidden in the Intro,
 * BallDied, Loose and Win phases and shown in SelectBall and Game, unless a tutorial has hidden
 * it. The panel opens on a button click, Escape or Home, app pause or focus loss. Opening it
 * pauses the level and hides the button, and the panel's close callback unpauses the level and
 * shows the button again. Because the button is hidden while the panel is open, the activity check
 * in CanOpenPausePanel keeps the automatic triggers from opening it a second time.
 */
using FMODUnity;
using Welvalin.Arkanoid;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Pause
{
    using Level = Welvalin.Arkanoid.Level;

    public class PauseModalController : MonoBehaviour
    {
        [SerializeField]
        private Button _pauseButton;

        [SerializeField]
        private PauseModal _pauseModal;
        
        private const string ButtonClickEvent = "event:/UI/button_press";

        private Level _level;
        /// <summary>
        /// Once set, ShowPauseButton does nothing; nothing in this class clears the flag.
        /// </summary>
        private bool _pauseButtonHiddenByTutorial;

        public void HidePauseButtonByTutorial()
        {
            _pauseButtonHiddenByTutorial = true;
            HidePauseButton();
        }

        public void ShowPauseButton()
        {
            if (_pauseButtonHiddenByTutorial)
            {
                return;
            }
            
            _pauseButton.gameObject.SetActive(true);
        }

        public void HidePauseButton()
        {
            _pauseButton.gameObject.SetActive(false);
        }

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        #region Unity API

        private void Awake()
        {
            // The button and modal both start hidden, so the button appears only after a phase
            // change.
            HidePauseButton();
            HidePauseModal();

            _pauseButton.onClick.RemoveAllListeners();
            _pauseButton.onClick.AddListener(PauseButtonClickHandler);
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
        }

        #endregion
        
        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            // Phases not listed leave the button's visibility unchanged.
            switch (levelPhase)
            {
                case LevelPhase.Intro:
                case LevelPhase.BallDied:
                case LevelPhase.Loose:
                case LevelPhase.Win:
                    HidePauseButton();
                    break;
                case LevelPhase.SelectBall:
                case LevelPhase.Game:
                    ShowPauseButton();
                    break;
            }
        }

        private void PauseButtonClickHandler()
        {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            ShowPausePanel();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (CanOpenPausePanel())
                {
                    ShowPausePanel();
                }
            }
        }

        private bool CanOpenPausePanel()
        {
            // Requires an unpaused level and a visible button, so it is false while the panel is
            // open and in phases that hide the button.
            return !Level.Paused && _pauseButton.gameObject.activeInHierarchy;
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                if (CanOpenPausePanel())
                {
                    ShowPausePanel();
                }
            }
        }

        private void Update()
        {
            // Home is polled with GetKey and stays true while held, but once the panel opens the
            // level is paused and no second panel opens.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKey(KeyCode.Home))
            {
                if (CanOpenPausePanel())
                {
                    ShowPausePanel();
                }
            }
        }

        /// <summary>
        /// Public and unguarded, so callers other than the checks above open the panel even when it
        /// is already open.
        /// </summary>
        public void ShowPausePanel()
        {
            Level.Pause();
            HidePauseButton();

            var modal = (PauseModal) PanelsManager.Instance.GetPanel(ModalPanelType.Pause);
            // Init runs before ShowPanel so the buttons are wired by the time the panel appears.
            modal.Init();
            
            // The callback ignores its argument, so closing or resuming both unpause and restore
            // the button, subject to the tutorial flag.
            PanelsManager.Instance.ShowPanel(modal, (b) =>
            {
                Level.Unpause();
                ShowPauseButton();
            });
        }

        private void HidePauseModal()
        {
            _pauseModal.gameObject.SetActive(false);
        }
    }
}
