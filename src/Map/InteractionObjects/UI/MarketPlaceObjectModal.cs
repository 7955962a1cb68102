/*
 * Runs the modal for a marketplace object, which has two tabs. The exchange tab lists every
 * position from MapManager.MarketExchangePositionManager, and the upgrade tab shows the next
 * level's price and a confirm button. Init rebuilds both tabs and opens the exchange tab, holding
 * off vertical scrolling until OnOpened. Resource positions become MarketPlacePositionItem rows
 * and video ad positions become ad buttons; both confirm through ConfirmButtonPressed. That method
 * starts the exchange by name or, when the price isn't covered, hands over to
 * NotEnoughResourcesModal with a retry. Upgrades follow the same pattern with Player.TakeResources
 * and UpgradeLevel, and both actions close the modal.
 */
using System.Linq;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class MarketPlaceObjectModal : ModalPanel
    {
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Sprite _tapButtonEnabledSprite;
        [SerializeField]
        private Sprite _tapButtonDisabledSprite;
        [Header("Exchange tab")]
        [SerializeField]
        private Button _exchangeTabButton;
        [SerializeField]
        private GameObject _exchangeTab;
        [SerializeField]
        private GameObject _exchangeTabPositionTemplate;
        [SerializeField]
        private GameObject _advButtonTemplate;
        [SerializeField]
        private GameObject _exchangeTabPositionsContainer;
        [SerializeField]
        private ScrollRect _exchangeTabScrollRect;
        [SerializeField]
        private TextMeshProUGUI _exchangeTabNotAvailableText;
        [Header("Upgrade tab")]
        [SerializeField]
        private Button _upgradeTabButton;
        [SerializeField]
        private GameObject _upgradeTab;
        [SerializeField]
        private Transform _upgradeTabPriceContainer;
        [SerializeField]
        private GameObject _upgradeTabPriceItemTemplate;
        [SerializeField]
        private Button _confirmUpdateButton;
        [SerializeField]
        private TextMeshProUGUI _upgradeTabDescriptionText;
        [SerializeField]
        private TextMeshProUGUI _upgradeTabNotAvailableText;

        private MarketPlaceObject _marketPlaceObject;
        /// <summary>
        /// Blocks further exchange confirms after the first one, until Init resets it.
        /// </summary>
        private bool _isExchangeButtonPressed;

        public void Init(InteractionBaseObject interactionObject)
        {
            // A direct cast, so any other interaction object type throws InvalidCastException
            // here.
            _marketPlaceObject = (MarketPlaceObject) interactionObject;
            // Scrolling stays off while the modal opens; OnOpened turns it back on.
            _exchangeTabScrollRect.vertical = false;
            _isExchangeButtonPressed = false;
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);
            _exchangeTabButton.onClick.RemoveAllListeners();
            _exchangeTabButton.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                OpenExchangeTab();
            });
            _upgradeTabButton.onClick.RemoveAllListeners();
            _upgradeTabButton.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                OpenUpgradeTab();
            });
            InitExchangeTab();
            InitUpgradeTab();
            OpenExchangeTab();
        }

        private void InitExchangeTab()
        {
            // Destroy takes effect at the end of the frame, so old rows stay in the container
            // until then.
            foreach (Transform child in _exchangeTabPositionsContainer.transform)
            {
                Destroy(child.gameObject);
            }
            var allPositions = MapManager.MarketExchangePositionManager.GetAllMarketPlacePositions();
            
            var hasAnyPosition = allPositions.Any();
            // With no positions at all, the scroll view is hidden and the not-available text is
            // shown instead.
            _exchangeTabScrollRect.gameObject.SetActive(hasAnyPosition);
            _exchangeTabNotAvailableText.gameObject.SetActive(!hasAnyPosition);
            if(!hasAnyPosition)
                return;
            
            foreach (var exchangePosition in allPositions)
            {
                GameObject positionItem = null;
                // Positions paid in resources get a row whose confirm runs ConfirmButtonPressed
                // with that position.
                if (exchangePosition.From.Resource != ResourceType.VideoAdv)
                {
                    positionItem = Instantiate(_exchangeTabPositionTemplate);
                    positionItem.SetActive(true);
                    var item = positionItem.GetComponent<MarketPlacePositionItem>();
                    // Each row's callback captures its own position.
                    var localExchangePosition = exchangePosition;
                    item.Init(this, localExchangePosition, () => ConfirmButtonPressed(localExchangePosition));
                }
                else
                {
                    // Ad positions are left out entirely once the marketplace ad limit for the
                    // episode is exceeded.
                    if (AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(
                        App.Advertising.EpisodeAdvPlacement.Marketplace))
                        continue;
                    positionItem = CreateAdvButton(exchangePosition);
                }
                // SetParent keeps the world transform, so rotation, scale and z are reset to sit
                // flat in the container while x and y are kept.
                positionItem.transform.SetParent(_exchangeTabPositionsContainer.transform);
                var localPosition = positionItem.transform.localPosition;
                positionItem.transform.localEulerAngles = Vector3.zero;
                positionItem.transform.localScale = Vector3.one;
                positionItem.transform.localPosition =
                    new Vector3(localPosition.x, localPosition.y, 0);
            }
        }

        /// <summary>
        /// Builds an ad button showing the target resource and count. A click plays a video: a
        /// successful view confirms the position, and a failed one turns the button to its
        /// not-available state.
        /// </summary>
        private GameObject CreateAdvButton(MarketPlaceExchangePosition exchangePosition)
        {
            var template = Instantiate(_advButtonTemplate);
            template.SetActive(true);
            var advButton = template.GetComponent<AdvButton>();
            var localExchangePosition = exchangePosition;

            advButton.ResetSprite(
                SpriteManager.Instance.LoadSprite(localExchangePosition.To.Resource));
            
            var resourceCount = localExchangePosition.To.Count;
            advButton.Init(resourceCount, () =>
            {
                AdvertisingManager.ShowVideoOnEpisode(new App.Advertising.AdvCallbacks
                {
                    OnSuccessShowed = () => ConfirmButtonPressed(localExchangePosition),
                    OnFailed = () => advButton.InitNotAvailable()
                }, App.Advertising.EpisodeAdvPlacement.Marketplace);
            });
            return template;
        }

        private void InitUpgradeTab()
        {
            foreach (Transform child in _upgradeTabPriceContainer.transform)
            {
                Destroy(child.gameObject);
            }
            // Without an available upgrade, the description and confirm button are hidden, the
            // not-available text is shown, and no price is listed.
            if (!_marketPlaceObject.HasAvailableUpgrade())
            {
                _upgradeTabDescriptionText.gameObject.SetActive(false);
                _confirmUpdateButton.gameObject.SetActive(false);
                _upgradeTabNotAvailableText.gameObject.SetActive(true);
                return;
            }
            _upgradeTabDescriptionText.gameObject.SetActive(true);
            _confirmUpdateButton.gameObject.SetActive(true);
            _upgradeTabNotAvailableText.gameObject.SetActive(false);
            // The price comes from the next level's settings: at level 2 it is
            // Levels[3].UpgradePrice.
            var priceItems = _marketPlaceObject.GetSettings().Levels[_marketPlaceObject.Level + 1].UpgradePrice;
            foreach (var priceItem in priceItems)
            {
                var priceItemObject = Instantiate(_upgradeTabPriceItemTemplate);
                priceItemObject.SetActive(true);
                var item = priceItemObject.GetComponent<InteractionObjectPriceItem>();
                item.Init(priceItem);
                priceItemObject.transform.SetParent(_upgradeTabPriceContainer.transform);
                var localPosition = priceItemObject.transform.localPosition;
                priceItemObject.transform.localEulerAngles = Vector3.zero;
                priceItemObject.transform.localScale = Vector3.one;
                priceItemObject.transform.localPosition =
                    new Vector3(localPosition.x, localPosition.y, 0);
            }
            // Listeners are cleared first so rebuilding the tab doesn't stack clicks.
            _confirmUpdateButton.onClick.RemoveAllListeners();
            _confirmUpdateButton.onClick.AddListener( () =>
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                UpgradeButtonPressed();
            });
        }

        public override void OnOpened()
        {
            // Turns scrolling back on once the modal has opened.
            _exchangeTabScrollRect.vertical = true;
        }

        private void OpenExchangeTab()
        {
            _exchangeTabButton.GetComponent<Image>().sprite = _tapButtonEnabledSprite;
            _upgradeTabButton.GetComponent<Image>().sprite = _tapButtonDisabledSprite;
            _exchangeTab.SetActive(true);
            _upgradeTab.SetActive(false);
            // The analytics event is sent each time this tab opens, including the opening done by
            // Init.
            MonoSingleton<DevToDevController>.Instance.SendMge_OpenMarketplaceUi();
        }

        private void OpenUpgradeTab()
        {
            _exchangeTabButton.GetComponent<Image>().sprite = _tapButtonDisabledSprite;
            _upgradeTabButton.GetComponent<Image>().sprite = _tapButtonEnabledSprite;
            _exchangeTab.SetActive(false);
            _upgradeTab.SetActive(true);
        }

        private void ConfirmButtonPressed(MarketPlaceExchangePosition marketPlaceExchangePosition)
        {
            // Close(true) follows on both paths, so the modal closes after any confirm.
            if (_isExchangeButtonPressed) return;
            _isExchangeButtonPressed = true;
            if (!StartExchange(marketPlaceExchangePosition))
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonNotAvailableEvent);
                // On failure the not-enough-resources panel is shown with a callback that tries
                // StartExchange again, and then this modal closes.
                var panel = (NotEnoughResourcesModal) PanelsManager.Instance.GetPanel(ModalPanelType.NotEnoughResources);
                panel.Init(marketPlaceExchangePosition.From, () =>
                {
                    StartExchange(marketPlaceExchangePosition);
                });
                PanelsManager.Instance.ShowPanel(panel);
            }
            else
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                SaveManager.PlayerSaveController.Save();
                SaveManager.MapSaveController.Save();
            }
            Close(true);
        }

        private bool StartExchange(MarketPlaceExchangePosition marketPlaceExchangePosition)
        {
            // Only checks the price; nothing is taken from the player in this method.
            if (!Player.EnoughResource(marketPlaceExchangePosition.From))
            {
                return false;
            }
            // The analytics event is sent before the exchange starts, and the exchange is
            // identified only by the position's name.
            MonoSingleton<DevToDevController>.Instance.SendMge_MarketplaceExchange();
            MapManager.MarketExchangePositionManager.StartExchange(marketPlaceExchangePosition.Name);
            return true;
        }

        private void UpgradeButtonPressed()
        {
            // Checked at click time, so a click with no next level does nothing and leaves the
            // modal open.
            if (!_marketPlaceObject.HasAvailableUpgrade())
                return;
            var upgradePrice = _marketPlaceObject.GetSettings().Levels[_marketPlaceObject.Level+1].UpgradePrice;
            if (!UpgradeMarketPlace(upgradePrice))
            {
                var panel = (NotEnoughResourcesModal) PanelsManager.Instance.GetPanel(ModalPanelType.NotEnoughResources);
                // The retry uses the same price array as the first attempt.
                panel.Init(upgradePrice, () =>
                {
                    UpgradeMarketPlace(upgradePrice);
                });
                PanelsManager.Instance.ShowPanel(panel);
            }
            else
            {
                SaveManager.PlayerSaveController.Save();
                SaveManager.MapSaveController.Save();
            }
            Close(true);
        }

        private bool UpgradeMarketPlace(PriceItem[] priceItem)
        {
            // TakeResources decides success; the level is raised only when it returns true.
            if (Player.TakeResources(priceItem))
            {
                _marketPlaceObject.UpgradeLevel();
                return true;
            }
            return false;
        }
    }
}
