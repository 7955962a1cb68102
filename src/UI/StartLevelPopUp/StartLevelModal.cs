/*
 * A single-screen modal for starting a house level. Init fills the level number, stars, rewards,
 * energy cost and resource slider, and binds the close and play buttons. Play spends energy and
 * loads the scene, or hands off to NoEnergyToStartModal. The slider's upgrade button closes this
 * modal and opens NewStartLevelPopup on its upgrade tab. Open decides between this modal and the
 * TooDifficultPopup skip offer, and Close is deferred to the end of the frame.
 */
using System.Collections;
using Welvalin.Shared.Scripts.Settings;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Houses.Models;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.UI.StartsProgressBar;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.App.Advertising;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Map.CookingSlots.UI.Modals;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.Shared.Scripts.Panels;
using Shared.Scripts.Panels;

namespace Welvalin.UI.StartLevelPopUp
{
	public class StartLevelModal : ModalPanel
	{
	    [SerializeField] private Button _closeButton;
	    [SerializeField] private StarsProgressBar _progressBar;
	    [SerializeField] private TextMeshProUGUI _levelNumber;

	    [SerializeField] private Button _playTabButton;
	    [SerializeField] private BallsCountIcon _energyCostIcon;
	    [SerializeField] private WinRewards _winRewards;
	    [SerializeField] private ResourceLimitSlider _resourceLimitSlider;
	    
	    private HouseModel _selectedHouse;
        /// <summary>
        /// Guards against spending energy and loading twice; Init resets it.
        /// </summary>
        private bool _isStart;
        

        public void ShowMapLevels()
        {
            Close();
        }

        /// <summary>
        /// Takes the same route as NewStartLevelPopup.Open: the skip offer needs level 0, no
        /// completions, enough losses, and an enabled skip placement that is under its limit.
        /// </summary>
        public static void Open(HouseModel selectedHouse, bool allowSkipByAdv = false,
                                System.Action<bool> closeCallback = null)
        {
            if (allowSkipByAdv)
            {
                if (selectedHouse.TimesCompleted == 0 && selectedHouse.Level == 0)
                {
                    int numberOfLossesToSkipLevel =
                        MapManager.SettingsController.MarketingSettings.NumberOfLoosesToSkipLevel;
                    if (selectedHouse.TimesLost >= numberOfLossesToSkipLevel
                        && Shared.Scripts.Game.AdvertisingManager.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.SkipLevel)
                        && !Shared.Scripts.Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.SkipLevel))
                    {
                        var tooDifficultPopup = (TooDifficultPopup) PanelsManager.Instance.GetPanel(ModalPanelType.TooDifficultPopup);
                        tooDifficultPopup.Init(selectedHouse);
                        PanelsManager.Instance.ShowPanel(tooDifficultPopup, callback: closeCallback);
                        return;
                    }
                }
            }

	        var startLevelModal = (StartLevelModal) PanelsManager.Instance.GetPanel(ModalPanelType.StartLevelModal);
            startLevelModal.Init(selectedHouse);
            PanelsManager.Instance.ShowPanel(startLevelModal, callback: closeCallback);
        }


        public void Init(HouseModel level)
        {
            _isStart = false;
            _selectedHouse = level;

            // Formats the localized template with the settings Id; for example, a template of
            // "Level {0}" with Id 12 gives "Level 12". A null or empty template leaves the text
            // empty.
            _levelNumber.text = !string.IsNullOrEmpty(I2.Loc.ScriptLocalization.Main.modal_start_level_number)
	            ? string.Format(I2.Loc.ScriptLocalization.Main.modal_start_level_number, _selectedHouse.Settings.Id)
	            : string.Empty;

            _progressBar.SetCurrentValue(_selectedHouse.StarFillAmount());

	        _closeButton.onClick.RemoveAllListeners();
	        _closeButton.onClick.AddListener(() =>
	        {
		        RuntimeManager.PlayOneShot(ButtonClickEvent);
		        Close(false);
	        });

	        _playTabButton.onClick.RemoveAllListeners();
	        _playTabButton.onClick.AddListener(() =>
	        {
		        RuntimeManager.PlayOneShot(ButtonClickEvent);
		        StartLevel();
	        });

	        _winRewards.Init(_selectedHouse);
	        _energyCostIcon.Init(_selectedHouse.GetEnergyCost());
	        _resourceLimitSlider.Init(_selectedHouse, () =>
	        {
		        // Close is deferred, so the upgrade popup is shown before this modal's base close
		        // runs.
		        Close();
		        NewStartLevelPopup.OpenUpgrade(_selectedHouse);
	        });
	        
	        // Sends an analytics event with the level Id on every Init.
	        DevToDevController.Instance.SendNpe_LevelUiOpened(level.Settings.Id);
        }

        public override void Close(bool isSuccessClose = true)
        {
            StartCoroutine(CloseWithDelay(isSuccessClose));
        }

        private void StartLevel()
        {
	        // Checks energy before the _isStart guard. If energy is short, this modal closes, and
	        // the no-energy modal's callback reopens it through Open.
	        if (!Player.IsEnoughEnergyToStartLevel(_selectedHouse.GetEnergyCost()))
	        {
		        NoEnergyToStartModal.Show(EnergyRecoveryManager.Instance.EnergyRecoverySlot, _selectedHouse, callback: () => Open(_selectedHouse), neededEnergy: _selectedHouse.GetEnergyCost());
		        Close();
		        return;
	        }
            if (_isStart)
                return;
	        Player.DecreaseEnergyCount(_selectedHouse.GetEnergyCost());
            _isStart = true;
            LoadLevel();
        }

        private IEnumerator CloseWithDelay(bool isSuccessClose = true)
        {
            // Waits for the end of the frame before running the base close.
            yield return new WaitForEndOfFrame();
            base.Close(isSuccessClose);
        }

        private void LoadLevel()
        {
            Shared.Scripts.Game.SceneManager.LoadLevel(_selectedHouse.Settings.Id);
        }
	}
}
