/*
 * Offers fire-buff balls for the obelisk whose alias is ObeliskEpisode2 in three ways: options
 * paid with in-game resources, purchasable packs when resources fall short, and a rewarded advert.
 * Show looks up the obelisk settings, takes the modal from the panels manager, initialises it and
 * shows it. Init wires the close and purchase callbacks, and RefreshView builds one row per buy
 * option. Every buy path sets _selectedPackIndex before BuyFireBuffPack reads it. In the arkanoid
 * scene, the resource bar is shown and the pause button hidden while the modal is open, and Close
 * reverses both.
 */
using System;
using System.Linq;
using I2.Loc;
using Welvalin.App.Advertising;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Managers;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
    public class BuyFireBuffModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;

        [SerializeField] private TextMeshProUGUI _titleText;

        [SerializeField] private TextMeshProUGUI _ballsCountWithCoin;
        [SerializeField] private TextMeshProUGUI[] _priceWithCoin;
        [SerializeField] private ShopItem[] _shopItem;

        [SerializeField] private Transform[] _buyBallsWithCoinsContainer;
        [SerializeField] private Button[] _buyBallsWithCoins;

        [SerializeField] private Transform _touchBlocker;

        [SerializeField] private PurchaseHelper _purchaseHelper;

        [SerializeField] private AdvButton _advButton;

        [SerializeField] private ParticleSystem _particleSystem;

        private ResourceController _resourceController;
        /// <summary>
        /// Found with FindObjectOfType on first access and cached afterwards.
        /// </summary>
        private ResourceController ResourceController
        {
            get { return _resourceController ?? (_resourceController = FindObjectOfType<ResourceController>()); }
        }

        private PauseModalController _pauseModalController;
        private PauseModalController PauseModalController
        {
            get { return _pauseModalController ?? (_pauseModalController = FindObjectOfType<PauseModalController>()); }
        }

        /// <summary>
        /// Overwritten by each unaffordable option in RefreshView, so it holds the last one;
        /// GoToShop opens the shop on its chest type.
        /// </summary>
        private PackItemData _choosenPack;
        
        private ObeliskObjectData _obeliskSettings;
        /// <summary>
        /// Index into the obelisk's BuyData of the option being bought; each button or shop item
        /// handler sets it before the purchase runs.
        /// </summary>
        private int _selectedPackIndex;

        
        public static void Show(Action onCancel = null, Action<bool> closeCallback = null)
        {
            // FirstOrDefault yields null when no obelisk has this alias; Init then repeats the
            // same lookup, and RefreshView shows nothing.
            var obeliskSettings = MapManager.SettingsController.InteractionObjectSettings.ObeliskObjects
                .FirstOrDefault(obelisk => obelisk.Alias == Map.InteractionObjects.Enums.InteractionObjectAlias.ObeliskEpisode2);
            
            var modalToShow =
                (BuyFireBuffModal) MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType
                    .BuyFireBuffModal);
            modalToShow.Init(onCancel, obeliskSettings);
            MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modalToShow, closeCallback);
        }

        public void Init(Action onCancel = null, ObeliskObjectData obeliskSettings = null)
        {
            if (SceneManager.IsInArcanoid)
            {
                ResourceController.Show(true);
                PauseModalController.HidePauseButton();
            }

            OnCancelAction = onCancel;

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnCancel);

            // Gives the purchase helper BuyFireBuffPack and a close step; the shop item handlers
            // in RefreshView set _selectedPackIndex before calling the helper.
            _purchaseHelper.Init(BuyFireBuffPack, () => Close(true));

            if (obeliskSettings != null)
            {
                _obeliskSettings = obeliskSettings;
            }
            else
            {
                _obeliskSettings = MapManager.SettingsController.InteractionObjectSettings.ObeliskObjects
                    .FirstOrDefault(obelisk => obelisk.Alias == Map.InteractionObjects.Enums.InteractionObjectAlias.ObeliskEpisode2);
            }

            RefreshView();
        }

        private void BuyFireBuffPack()
        {
            // Uses the option chosen by the last button or shop item, so the index must be set
            // first; balls are granted only when TakeResources returns true.
            var buyData = _obeliskSettings.BuyData[_selectedPackIndex];
            if (Player.TakeResources(buyData.BuyPrice))
            {
                Player.IncreaseBallCount(_obeliskSettings.BallCategory, BonusIncreaseType.Buy, buyData.BuyCount);
            }
        }

        private void RefreshView()
        {
            if (_obeliskSettings == null)
                return;

            var i = 0;
            foreach (var buyData in _obeliskSettings.BuyData)
            {
                var buyPrice = buyData.BuyPrice;

                // Shop items, price labels and buttons are indexed in step with BuyData, so each
                // array needs at least as many entries as there are buy options.
                var item = _shopItem[i];
                var button = _buyBallsWithCoins[i];
                // An affordable option shows its coin button and hides the shop item; otherwise
                // the reverse, with the shop item offering a pack matching the price.
                if (Player.EnoughResource(buyPrice))
                {
                    item.gameObject.SetActive(false);
                    button.gameObject.SetActive(true);

                    button.onClick.RemoveAllListeners();
                    
                    // Copies the loop counter so each handler keeps its own index rather than the
                    // final value of i.
                    var indexForLambda = i;
                    button.onClick.AddListener(() =>
                    {
                        _selectedPackIndex = indexForLambda;
                        BuyFireBuffPack();
                        Close(true);
                    });
                    // Only the first price entry's count is shown; a first entry with Count 50
                    // shows "50".
                    _priceWithCoin[i].text = $"{buyPrice[0].Count}";
                }
                else
                {
                    item.gameObject.SetActive(true);
                    _choosenPack = PurchaseManager.GetAppropriatePack(buyPrice, false);

                    var indexForLambda = i;
                    item.ClearOnBuy();
                    item.OnBuy += (packItemData) =>
                    {
                        _selectedPackIndex = indexForLambda;
                        _purchaseHelper.OnBuyItem(packItemData);
                    };
                    item.Init(_choosenPack);

                    button.gameObject.SetActive(false);
                }

                i++;
            }

            InitAdvButton();
        }

        private void InitAdvButton()
        {
            var rewardCount = _obeliskSettings.AdRewardCount;
            // The checks run in order: a running cooldown first, then a used-up allowance, then
            // the watchable state. InitAdvButton is passed as the reinit action, so the button
            // state is rebuilt when the countdown reaches zero.
            if (Shared.Scripts.Game.AdvertisingManager.IsVideoAdvLimitExceededOnLevel(AdvTypeOnLevel.FireBuff) && Shared.Scripts.Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.FireBuff) > 0)
            {
                _advButton.InitLimitExceeded(rewardCount,
                    () => Shared.Scripts.Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.FireBuff), InitAdvButton);
                return;
            }

            if (!Shared.Scripts.Game.AdvertisingManager.CanViewVideoAdvOnLevel(AdvTypeOnLevel.FireBuff))
            {
                _advButton.InitWatched(rewardCount);
                return;
            }

            var advCallbacks = new AdvCallbacks()
            {
                BeforeShowAdv = () =>
                {
                    if (_particleSystem != null)
                        _particleSystem.gameObject.SetActive(false);
                },
                AfterShowAdv = () =>
                {
                    if (_particleSystem != null)
                        _particleSystem.gameObject.SetActive(true);
                },
                OnSuccessShowed = AfterShowVideoAdvCallback,
                OnFailed = () => { _advButton.InitNotAvailable(); }
            };

            _advButton.Init(_obeliskSettings.AdRewardCount,
                () => Shared.Scripts.Game.AdvertisingManager.ShowVideoOnLevel(advCallbacks, AdvTypeOnLevel.FireBuff));
        }
        
        /// <summary>
        /// Passes true to the base whatever isSuccessClose says, then clears the shop items' buy
        /// handlers so none stays subscribed after closing.
        /// </summary>
        public override void Close(bool isSuccessClose = true)
        {
            if (SceneManager.IsInArcanoid)
            {
                ResourceController.Hide();
                PauseModalController.ShowPauseButton();
            }
            
            base.Close(true);

            foreach (var shopItem in _shopItem)
            {
                shopItem.ClearOnBuy();
            }
        }

        /// <summary>
        /// Also clears shop item handlers when the object is disabled without going through Close.
        /// </summary>
        private void OnDisable()
        {
            foreach (var shopItem in _shopItem)
            {
                shopItem.ClearOnBuy();
            }
        }

        private void AfterShowVideoAdvCallback()
        {
            // Grants the obelisk's advert reward count, then closes.
            Player.IncreaseBallCount(_obeliskSettings.BallCategory, BonusIncreaseType.VideoReward, _obeliskSettings.AdRewardCount);
            Close(true);
        }

        public void GoToShop()
        {
            // Close hides the resource bar in the arkanoid scene, so it is shown again for the
            // shop.
            Close(true);

            ResourceController.Show(true);
            
            if (SceneManager.IsInArcanoid && PauseModalController != null)
                PauseModalController.HidePauseButton();

            // The shop buys through BuyFireBuffPack, which uses whichever _selectedPackIndex was
            // last set. Its close callback restores the pause button and hides the resource bar in
            // the arkanoid scene.
            ShopPanel.Show(BuyFireBuffPack, _choosenPack.ChestType, OnCancelAction, result =>
            {
                if (SceneManager.IsInArcanoid && PauseModalController != null)
                {
                    PauseModalController.ShowPauseButton();
                    ResourceController.Hide();
                }
            }, false);
        }
    }
}
