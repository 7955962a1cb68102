/*
 * A two-tab popup for a house level. The play tab shows the goal text, rewards and energy cost.
 * The upgrade tab shows the upgrade price, the sprites before and after the upgrade, and a confirm
 * button. Init must run before the popup is shown: it binds every button and always selects the
 * play tab. OpenUpgrade calls Init and then switches to the upgrade tab. StartLevel either spends
 * energy and loads the scene or redirects to NoEnergyToStartModal. Close is deferred to the end of
 * the frame through a coroutine.
 */
using FMODUnity;
using TMPro;
using Welvalin.App.Advertising;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.UI.StartsProgressBar;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Map.CookingSlots.UI.Modals;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.Shared.Scripts.Panels;
using Shared.Scripts.Panels;

namespace Welvalin.UI.StartLevelPopUp
{
    public class NewStartLevelPopup : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private Sprite _tapButtonEnabledSprite;
        [SerializeField] private Sprite _tapButtonDisabledSprite;

        [Header("Header")]
        [SerializeField] private StarsProgressBar _progressBar;
        [SerializeField] private TextMeshProUGUI _levelNumber;

        [Header("Play tab")]
        [SerializeField] private Button _playTabButton;
        [SerializeField] private Image _playTabButtonImage;
        [SerializeField] private GameObject _playTab;
        [SerializeField] private WinRewards _startLevelModalReward;
        [SerializeField] private TextMeshProUGUI _levelTargetText;
        [SerializeField] private BallsCountIcon _ballsCountIcon;

        [Header("Upgrade tab")]
        [SerializeField] private Button _upgradeTabButton;
        [SerializeField] private Image _upgradeTabButtonImage;
        [SerializeField] private GameObject _upgradeTab;
        [SerializeField] private Transform _upgradeTabPriceContainer;
        [SerializeField] private Transform _upgradeImagesCotainer;
        [SerializeField] private GameObject _upgradeTabPriceItemTemplate;
        [SerializeField] private GameObject _confirmUpdateButtonContainer;
        [SerializeField] private Button _confirmUpdateButton;
        [SerializeField] private TextMeshProUGUI _upgradeTabDescriptionText;
        [SerializeField] private TextMeshProUGUI _upgradeTabNotAvailableText;
        [SerializeField] private Image _upgradeImageFrom;
        [SerializeField] private Image _upgradeImageTo;


        /// <summary>
        /// Set by Init; every other member reads it, so nothing works before Init.
        /// </summary>
        private HouseModel _selectedHouse;
        /// <summary>
        /// Prevents a second tap from spending energy and loading the level twice; Init resets it.
        /// </summary>
        private bool _isStart;

        /// <summary>
        /// Each tab method switches both tabs and both button sprites, so exactly one tab shows as
        /// active.
        /// </summary>
        private void ShowPlayTab()
        {
            _playTab.SetActive(true);
            _upgradeTab.SetActive(false);

            _playTabButtonImage.sprite = _tapButtonEnabledSprite;
            _upgradeTabButtonImage.sprite = _tapButtonDisabledSprite;
        }

        private void ShowUpgradeTab()
        {
            _upgradeTab.SetActive(true);
            _playTab.SetActive(false);

            _playTabButtonImage.sprite = _tapButtonDisabledSprite;
            _upgradeTabButtonImage.sprite = _tapButtonEnabledSprite;
        }

        public void ShowMapLevels()
        {
            Close();
        }

        public void StartLevel()
        {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            // The energy check runs before the _isStart guard. Without enough energy, the popup
            // closes and NoEnergyToStartModal's callback reopens the level through Open.
            if (!Player.IsEnoughEnergyToStartLevel(_selectedHouse.GetEnergyCost()))
            {
                NoEnergyToStartModal.Show(EnergyRecoveryManager.Instance.EnergyRecoverySlot, _selectedHouse, callback: () => Open(_selectedHouse), neededEnergy: _selectedHouse.GetEnergyCost());
                Close();
                return;
            }
            if (_isStart)
                return;
            // Energy is taken before the flag is set; any later call then returns at the guard, so
            // the cost is charged once.
            Player.DecreaseEnergyCount(_selectedHouse.GetEnergyCost());
            _isStart = true;
            LoadLevel();
        }

        /// <summary>
        /// Shows TooDifficultPopup instead of StartLevelModal only when skipping is allowed, the
        /// house is at level 0 and never completed, the losses reach the configured count, and the
        /// skip placement is enabled and under its video limit. For example, with a setting of 3, a
        /// third loss qualifies. The closeCallback goes to whichever panel is shown.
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


        public static void OpenUpgrade(HouseModel selectedHouse)
        {
            var popup = (NewStartLevelPopup) PanelsManager.Instance.GetPanel(ModalPanelType.NewStartLevelPopup);
            popup.Init(selectedHouse);
            // Must follow Init, because Init always ends on the play tab.
            popup.ShowUpgradeTab();
            PanelsManager.Instance.ShowPanel(popup);
        }

        public void Init(HouseModel level)
        {
            _isStart = false;
            _selectedHouse = level;

            // Shows the raw settings Id as the level number.
            _levelNumber.text = _selectedHouse.Settings.Id.ToString();

            _progressBar.SetCurrentValue(_selectedHouse.StarFillAmount());
            InitPlayTab();
            InitUpgradeTab();

            ShowPlayTab();

            // Listeners are cleared before adding, because the same panel instance is reused and
            // handlers would otherwise stack on each Init.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                // Closing with false marks the close as unsuccessful.
                Close(false);
            });

            _ballsCountIcon.Init(level.GetEnergyCost());

        }   


        private void InitPlayTab()
        {
            // The play tab button appears only for upgraded houses; at level 0 InitUpgradeTab
            // hides its button as well, so no tab switching is offered.
            if (_selectedHouse.Level > 0)
            {
                _playTabButton.gameObject.SetActive(true);

                _playTabButton.onClick.RemoveAllListeners();
                _playTabButton.onClick.AddListener(() =>
                {
                    RuntimeManager.PlayOneShot(ButtonClickEvent);
                    ShowPlayTab();
                });
            }
            else
            {
                _playTabButton.gameObject.SetActive(false);
            }

            // The goal text depends on whether the current level has a boss.
            _levelTargetText.text = _selectedHouse.HasBossOnCurrentLevel() ? I2.Loc.ScriptLocalization.Main.desc_start_goaltype1
                                                                                    : I2.Loc.ScriptLocalization.Main.desc_start_goaltype2;


            _startLevelModalReward.Init(_selectedHouse);
        }

        private void InitUpgradeTab()
        {
            // At level 0 the upgrade tab is not set up at all, and whatever it showed before stays
            // as it was.
            if (_selectedHouse.Level == 0)
            {
                _upgradeTabButton.gameObject.SetActive(false);
                return;
            }
            _upgradeTabButton.gameObject.SetActive(true);

            _upgradeTabButton.onClick.RemoveAllListeners();
            _upgradeTabButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                ShowUpgradeTab();
            });

            // The not-available text is shown exactly when the other four upgrade elements are
            // hidden.
            _upgradeTabNotAvailableText.gameObject.SetActive(!_selectedHouse.HasAvailableUpgrade());
            _upgradeTabDescriptionText.gameObject.SetActive(_selectedHouse.HasAvailableUpgrade());
            _upgradeTabPriceContainer.gameObject.SetActive(_selectedHouse.HasAvailableUpgrade());
            _confirmUpdateButtonContainer.SetActive(_selectedHouse.HasAvailableUpgrade());
            _upgradeImagesCotainer.gameObject.SetActive(_selectedHouse.HasAvailableUpgrade());


            if (!_selectedHouse.HasAvailableUpgrade()) return;

            // Removes price items left from a previous Init before building the current price
            // list.
            foreach (Transform child in _upgradeTabPriceContainer)
            {
                Destroy(child.gameObject);
            }

            PriceItem[] itemPrice = _selectedHouse.GetUpgradePrice();
            foreach (PriceItem item in itemPrice)
            {
                GameObject i = Instantiate(_upgradeTabPriceItemTemplate);
                i.SetActive(true);
                InteractionObjectPriceItem interactionObjectPriceItem = i.GetComponent<InteractionObjectPriceItem>();
                interactionObjectPriceItem.Init(item);
                // After reparenting, rotation and scale are reset and z is flattened to 0, while
                // the x and y the item received are kept.
                i.transform.SetParent(_upgradeTabPriceContainer.transform);
                Vector3 pos = i.transform.localPosition;
                i.transform.localEulerAngles = Vector3.zero;
                i.transform.localScale = Vector3.one;
                i.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
            }

            // The before sprite uses the current level; the after sprite uses level + 1.
            _upgradeImageFrom.sprite = SpriteManager.Instance.LoadSprite(_selectedHouse.Settings.EpisodeId, _selectedHouse.Level);
            _upgradeImageTo.sprite = SpriteManager.Instance.LoadSprite(_selectedHouse.Settings.EpisodeId, _selectedHouse.Level + 1);

            _confirmUpdateButton.onClick.RemoveAllListeners();
            _confirmUpdateButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                UpgradeButtonPressed();
            });
        }

        private void UpgradeButtonPressed()
        {
            // If the player cannot pay, NotEnoughResourcesModal is shown with a callback that
            // retries UpgradeHouse; that retry's result is ignored.
            if (!UpgradeHouse())
            {
                var notEnoughResourcesModal = (NotEnoughResourcesModal) PanelsManager.Instance.GetPanel(ModalPanelType.NotEnoughResources);
                notEnoughResourcesModal.Init(_selectedHouse.GetUpgradePrice(), () => UpgradeHouse());
                PanelsManager.Instance.ShowPanel(notEnoughResourcesModal);
            }
            // The confirm button is unbound and the popup closes whether or not the upgrade
            // succeeded, so a second press cannot charge again.
            _confirmUpdateButton.onClick.RemoveAllListeners();
            if (IsOpened)
            {
                Close();
            }
        }

        private bool UpgradeHouse()
        {
            // Resources are taken before the level changes; if the payment fails, the house stays
            // at its current level.
            if (!Player.TakeResources(_selectedHouse.GetUpgradePrice())) return false;
            _selectedHouse.UpgradeLevel();
            return true;
        }

        public override void Close(bool isSuccessClose = true)
        {
            // The base close runs at the end of the current frame, so code after this call still
            // sees the popup open.
            StartCoroutine(CloseWithDelay(isSuccessClose));
        }

        private System.Collections.IEnumerator CloseWithDelay(bool isSuccessClose = true)
        {
            yield return new WaitForEndOfFrame();
            base.Close(isSuccessClose);
        }

        private void LoadLevel()
        {
            Shared.Scripts.Game.SceneManager.LoadLevel(_selectedHouse.Settings.Id);
        }
    }
}
