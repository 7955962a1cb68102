/*
 * Modal shown when the player lacks energy to start a level. It shows the current energy against
 * the recovery slot's maximum and a countdown, and offers refills: paying coins to fill storage,
 * buying a pack when coins fall short, or watching a rewarded video. Show gets the panel from
 * PanelsManager, and Init binds it to an EnergyRecoverySlotModel and an optional house. Update
 * then keeps the countdown current each frame, and the slot's start and finish events rebuild the
 * view until OnDisable drops them. Coin and video refills end in OpenStartLevelModalWithDelay,
 * which after a pause either starts the house's level or opens its start-level modal.
 */
using System;
using I2.Loc;
using Welvalin.App;
using Welvalin.App.Advertising;
using Welvalin.Map.CookingSlots.Models;
using Welvalin.Map.Houses.Models;
using Welvalin.Managers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using Welvalin.UI.StartLevelPopUp;
using Welvalin.Level.Balls.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using FMODUnity;
using Shared.Scripts.Panels;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
   public class NoEnergyToStartModal : ModalPanel
   {
      [SerializeField]
      private Button _closeButton;

      [SerializeField]
      private TextMeshProUGUI _titleText;

      [SerializeField]
      private TextMeshProUGUI _timerText;

      [SerializeField]
      private TextMeshProUGUI _currentCountText;

      [SerializeField]
      private TextMeshProUGUI _energyCountWithCoin;

      [SerializeField]
      private TextMeshProUGUI _priceWithCoin;

      [SerializeField]
      private ShopItem _shopItem;

      [SerializeField]
      private Transform _buyEnergyWithCoinsContainer;

      [SerializeField]
      private Button _buyEnergyWithCoins;

      [SerializeField]
      private PurchaseHelper _purchaseHelper;

      [SerializeField] private ParticleSystem _particleSystem;

      [SerializeField]
      private AdvButton _advButton;

      [SerializeField]
      private Color _redTextColor;

      [SerializeField, EventRef]
      private string _energySpeedUpSound;

      /// <summary>
      /// Pack offered when coins fall short of the fill price. RefreshView sets it, and GoToShop
      /// reads it again for its chest type.
      /// </summary>
      private Welvalin.Purchasing.PackItemData _choosenPack;

      private HouseModel _selectedHouseModel;

      private EnergyRecoverySlotModel _cookingSlotModel;

      /// <summary>
      /// Last seconds value written to the timer text, so UpdateTimer can skip rebuilding the text
      /// on frames where the whole-second value has not changed.
      /// </summary>
      private int _prevTimerValue;

      /// <summary>
      /// When true, a refill that leaves enough energy spends it and loads the house's level
      /// straight away instead of opening the start-level modal.
      /// </summary>
      private bool _startOnBuy;

      /// <summary>
      /// Threshold below which the current count is drawn red and larger; the default 0 means the
      /// count is never highlighted.
      /// </summary>
      private int _needEnergyCount;

      /// <summary>
      /// Init runs before ShowPanel so texts and buttons are filled before the panel appears;
      /// callback becomes the cancel action.
      /// </summary>
      public static void Show(EnergyRecoverySlotModel cookingSlotModel, HouseModel selectedHouse = null,
         bool startOnBuy = false, Action callback = null, int neededEnergy = 0)
      {
         var panel = (NoEnergyToStartModal) PanelsManager.Instance.GetPanel(ModalPanelType.NoEnergy);
         panel.Init(cookingSlotModel, selectedHouse, startOnBuy, callback, neededEnergy);
         PanelsManager.Instance.ShowPanel(panel);
      }

      public void Init(EnergyRecoverySlotModel cookingSlotModel, HouseModel selectedHouse, bool startOnBuy = false, Action onCancel = null, int needEnergyCount = 0)
      {
         OnCancelAction = onCancel;

         _cookingSlotModel = cookingSlotModel;
         _selectedHouseModel = selectedHouse;
         _startOnBuy = startOnBuy;
         _needEnergyCount = needEnergyCount;

         // These subscriptions are removed in OnDisable, so they only rebuild the view while the
         // panel stays enabled.
         _cookingSlotModel.OnStartCooking += ModelOnOnStartCooking;
         _cookingSlotModel.OnFinishCooking += ModelOnOnFinishCooking;

         // Clearing first keeps repeated Init calls on this panel from stacking close handlers.
         _closeButton.onClick.RemoveAllListeners();
         _closeButton.onClick.AddListener(OnCancel);

         _purchaseHelper.Init(SpeedUpWithCoinsCallback, Close);

         // The timer text is written directly here because UpdateTimer would skip it if
         // _prevTimerValue already equals the current seconds left.
         var seconds = _cookingSlotModel.SecondsToFinishCooking();
         UpdateTimerText(seconds);

         RefreshView();
         UpdateTimer();
      }

      protected void OnDisable()
      {
         if (_cookingSlotModel != null)
         {
            _cookingSlotModel.OnStartCooking -= ModelOnOnStartCooking;
            _cookingSlotModel.OnFinishCooking -= ModelOnOnFinishCooking;
         }
         // Also detaches the pack handler attached in RefreshView, so a disabled panel no longer
         // routes shop item purchases through the purchase helper.
         _shopItem.ClearOnBuy();
      }

      protected override void Update()
      {
         base.Update();

         // Update can run before Init has bound a slot; without this guard UpdateTimer would
         // dereference a null model.
         if (_cookingSlotModel == null)
         {
            return;
         }

         UpdateTimer();
      }

      private void InitAdvButton_NormalState()
      {
         // The ad reward is the energy the house's level still needs, from
         // Player.EnergyCountNeededToStartLevel, and the same amount is passed to the button.
         int costCount = Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost());
         var callbacks = new AdvCallbacks
         {
            BeforeShowAdv = () =>
            {
               if (_particleSystem != null)
               {
                  _particleSystem.gameObject.SetActive(false);
               }
            },
            AfterShowAdv = () =>
            {
               if (_particleSystem != null)
               {
                  _particleSystem.gameObject.SetActive(true);
               }
            },
            OnSuccessShowed = AfterShowVideoAdvCallback,
            OnFailed = () =>
            {
               // A failed ad puts the button into its InitNotAvailable setup.
               _advButton.InitNotAvailable();
            }
         };

         _advButton.Init(costCount, () =>
         {
            Shared.Scripts.Game.AdvertisingManager.ShowVideoOnEpisode(callbacks, EpisodeAdvPlacement.NotEnoughEnergy);
         });
      }

      private void InitAdvButton_LimitExceededState()
      {
         int costCount = Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost());
         // Hands the button a provider of the remaining cooldown for the NotEnoughEnergy
         // placement, and InitAdvButton_NormalState as the callback for returning to the normal
         // setup.
         _advButton.InitLimitExceeded(costCount,
            () => Shared.Scripts.Game.AdvertisingManager.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.NotEnoughEnergy), InitAdvButton_NormalState);
      }

      private void RefreshView()
      {
         int energyCount = GetEnergyCount();
         RefreshText();

         // At or above the slot's MaxAmount there is nothing to buy, so the whole coin purchase
         // area is hidden.
         if (energyCount >= _cookingSlotModel.Settings.MaxAmount)
         {
            _buyEnergyWithCoinsContainer.gameObject.SetActive(false);
         }
         else
         {
            _buyEnergyWithCoinsContainer.gameObject.SetActive(true);
            // Price is the time until storage is full converted to coins. The same formula appears
            // in SpeedUpWithCoinsCallback and GetSpeedUpPriceInCoins, so a change must be made in
            // all three.
            var realPrice = new PriceItem
            {
               Resource = ResourceType.Coin,
               Count = Player.SecondsToCoins(_cookingSlotModel.SecondsToFullStorage(energyCount), 1)
            };

            // With enough coins the direct buy button is shown and the shop pack hidden.
            bool enoughCoins = Player.EnoughResource(realPrice);
            if (enoughCoins)
            {
               _shopItem.gameObject.SetActive(false);

               _energyCountWithCoin.text = GetAvailableEnergyCountToBuyWithCoin().ToString();

               _buyEnergyWithCoins.gameObject.SetActive(true);
               _buyEnergyWithCoins.onClick.RemoveAllListeners();
               // OnClosed is called before SpeedUpWithCoinsCallback, so the panel's closing comes
               // ahead of the spend and the delayed start-level step.
               _buyEnergyWithCoins.onClick.AddListener(() =>
               {
                  OnClosed();
                  SpeedUpWithCoinsCallback();
               });
               _priceWithCoin.text = GetSpeedUpPriceInCoins().ToString();
            }
            else
            {
               // Otherwise the shop item offers a pack chosen to cover the coin price; with no
               // suitable pack the shop item is hidden again.
               _shopItem.gameObject.SetActive(true);
            
               PriceItem price = new PriceItem()
               {
                  Count = realPrice.Count,
                  Resource = ResourceType.Coin
               };
            
               _choosenPack = PurchaseManager.GetAppropriatePack(new []{price}, false);
               if (_choosenPack == null)
               {
                  _shopItem.gameObject.SetActive(false);
               }
               else
               {
                  // ClearOnBuy runs before the purchase helper is attached, so repeated refreshes
                  // do not stack OnBuy handlers.
                  _shopItem.ClearOnBuy();
                  _shopItem.OnBuy += _purchaseHelper.OnBuyItem;
                  _shopItem.Init(_choosenPack);
                  _buyEnergyWithCoins.gameObject.SetActive(false);
               }
            }
         }

         // The ad offer needs a house to know the cost; without one the ad button is hidden and
         // the title switches to the buy-energy text.
         if (_selectedHouseModel != null)
         {
            if (!Shared.Scripts.Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.NotEnoughEnergy))
            {
               InitAdvButton_NormalState();
            }
            else
            {
               InitAdvButton_LimitExceededState();
            }
         }
         else
         {
            _advButton.gameObject.SetActive(false);
            _titleText.text = ScriptLocalization.Main.no_balls_modal_buy_energy;
         }
      }

      /// <summary>
      /// Passed to the purchase helper as its second action and used by GoToShop; it also detaches
      /// the shop item's OnBuy handler.
      /// </summary>
      private void Close()
      {
         OnClose();
         _shopItem.ClearOnBuy();
      }

      /// <summary>
      /// Grants the level's missing energy, reports it to DevToDev statistics as a speed-up paid
      /// with a video, then closes and continues to the level.
      /// </summary>
      private void AfterShowVideoAdvCallback()
      {
         Player.IncreaseEnergyCount(EnergyIncreaseType.VideoReward, Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost()));
         MonoSingleton<DevToDevController>.Instance.SendInAppPurchaseSimpleBallSpeedUp(1, Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost()), ResourceType.VideoAdv.ToString());
         RuntimeManager.PlayOneShot(_energySpeedUpSound);

         OnClosed();

         OpenStartLevelModalWithDelay();
      }

      private void SpeedUpWithCoinsCallback()
      {
         int energyCount = GetEnergyCount();
         var realPrice = new PriceItem
         {
            Resource = ResourceType.Coin,
            Count = Player.SecondsToCoins(_cookingSlotModel.SecondsToFullStorage(energyCount), 1)
         };

         // TakeResources reports whether the coins were taken. On failure the not-enough-resources
         // modal opens with this same method as its buy callback, so a shop purchase retries the
         // fill.
         bool purchased = Player.TakeResources(realPrice);

         if (purchased)
         {
            // Fills storage to exactly MaxAmount; for example, a max of 10 with 4 energy adds 6,
            // after which the slot's FinishCooking is called.
            int addEnergyCount = _cookingSlotModel.Settings.MaxAmount - energyCount;
            if (addEnergyCount <= 0)
            {
               return;
            }

            RuntimeManager.PlayOneShot(_energySpeedUpSound);
            Player.IncreaseEnergyCount(EnergyIncreaseType.RecoverySpeedUp, addEnergyCount);
            _cookingSlotModel.FinishCooking();
            OpenStartLevelModalWithDelay();
         }
         else
         {
            var notEnoughResourcesModal = (NotEnoughResourcesModal) PanelsManager.Instance.GetPanel(ModalPanelType.NotEnoughResources);
            notEnoughResourcesModal.Init(new []{realPrice}, SpeedUpWithCoinsCallback);
            PanelsManager.Instance.ShowPanel(notEnoughResourcesModal);
         }
      }

      private void OpenStartLevelModalWithDelay()
      {
         // Input is blocked for the same 1.6 seconds as the delay, so no tap lands between the
         // energy animation and the next modal.
         TouchInputSwitcher.DisableInput("WaitEnergyAnimation", 1.6f);
         CoroutineManager.RunWithDelay(OpenStartLevelModal, 1.6f);
      }

      private void OpenStartLevelModal()
      {
         // Without a house there is no level to open, so the energy-only flow stops here.
         if (_selectedHouseModel == null)
         {
            return;
         }

         // Example: with cost 5, energy 6 and _startOnBuy set, 5 energy is spent and the level
         // loads; otherwise the start-level modal opens.
         if (_startOnBuy && Player.IsEnoughEnergyToStartLevel(_selectedHouseModel.GetEnergyCost()))
         {
            Player.DecreaseEnergyCount(_selectedHouseModel.GetEnergyCost());
            SceneManager.LoadLevel(_selectedHouseModel.Settings.Id);
         }
         else
         {
            StartLevelModal.Open(_selectedHouseModel);
         }
      }

      /// <summary>
      /// Amount a coin fill adds; for example, MaxAmount 10 with 7 energy gives 3.
      /// </summary>
      private int GetAvailableEnergyCountToBuyWithCoin()
      {
         int energyCount = GetEnergyCount();
         return _cookingSlotModel.Settings.MaxAmount - energyCount;
      }

      private int GetSpeedUpPriceInCoins()
      {
         int energyCount = GetEnergyCount();
         return Player.SecondsToCoins(_cookingSlotModel.SecondsToFullStorage(energyCount), 1);
      }

      private int GetEnergyCount()
      {
         return Player.GetEnergyCount();
      }

      private void ModelOnOnStartCooking()
      {
         RefreshView();
      }

      private void ModelOnOnFinishCooking()
      {
         RefreshView();
      }

      /// <summary>
      /// Rewrites the text only when the whole-second value changes; while the slot is not cooking,
      /// the timer text is cleared.
      /// </summary>
      private void UpdateTimer()
      {
         if (_cookingSlotModel.IsCooking())
         {
            int seconds = _cookingSlotModel.SecondsToFinishCooking();
            if (_prevTimerValue != seconds)
            {
               UpdateTimerText(seconds);
            }
         }
         else
         {
            _timerText.text = string.Empty;
         }
      }

      /// <summary>
      /// Example: 125 seconds gives 2 minutes and 5 seconds, formatted as 2:05 and inserted into
      /// the localized description. The buyable count and energy text are refreshed on the same
      /// tick.
      /// </summary>
      private void UpdateTimerText(int totalSeconds)
      {
         int minutes = totalSeconds / 60;
         int seconds = totalSeconds - minutes * 60;
         string timerText = $"{minutes:0}:{seconds:00}";
         _timerText.text = string.Format(ScriptLocalization.Main.no_balls_modal_description, timerText);
         _prevTimerValue = totalSeconds;

         _energyCountWithCoin.text = GetAvailableEnergyCountToBuyWithCoin().ToString();
         RefreshText();
      }

      private void RefreshText()
      {
         int energyCount = GetEnergyCount();

         // Example: 3 energy with _needEnergyCount 5 and MaxAmount 10 gives a red, size 45 "3"
         // followed by "/10"; with 5 or more energy it is plain, such as "5/10".
         var colorOverflow = default(Color?);
         bool needSizeOverflow = false;

         if(energyCount < _needEnergyCount)
         {
            colorOverflow = _redTextColor;
            needSizeOverflow = true;
         }

         var strbld = new System.Text.StringBuilder();

         if (colorOverflow.HasValue)
         {
            strbld.Append("<color=#");
            strbld.Append(ColorUtility.ToHtmlStringRGBA(colorOverflow.Value));
            strbld.Append(">");
         }

         if (needSizeOverflow)
         {
            strbld.Append("<size=45>");
         }

         strbld.Append(energyCount);

         if (needSizeOverflow)
         {
            strbld.Append("</color>");
         }

         if (colorOverflow.HasValue)
         {
            strbld.Append("</size>");
         }

         strbld.Append("/");

         strbld.Append(_cookingSlotModel.Settings.MaxAmount);

         _currentCountText.text = strbld.ToString();
      }

      /// <summary>
      /// Closes this modal and opens the shop with the coin fill as its purchase callback, the
      /// chosen pack's chest type and the stored cancel action. It depends on _choosenPack from
      /// RefreshView.
      /// </summary>
      public void GoToShop()
      {
         Close();
         ShopPanel.Show(SpeedUpWithCoinsCallback, _choosenPack.ChestType, OnCancelAction);
      }
   }
}
