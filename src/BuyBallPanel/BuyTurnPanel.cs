/*
 * Modal panel that sells one extra turn for a fixed coin price or for watching a rewarded video.
 * Show wires the buttons, rolls the category of the prize ball and sets up the video button. A
 * successful purchase adds one ball of that category to the player and marks the turn as bought.
 * On Close, a bought turn queues a comic-effect message whose completion invokes the success
 * callback, and OnClosed runs the level message queue. When coins are short, the panel closes
 * itself and opens the shop, whose callback retries the purchase.
 */
using FMODUnity;
using Welvalin.App.Advertising;
using Welvalin.Arkanoid;
using Welvalin.Balls.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using System;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Shared.Scripts.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.BuyBallPanel
{
    public class BuyTurnPanel : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private TextMeshProUGUI _costText;
        [SerializeField] private Button _buyWithCoins;
        [SerializeField] private Transform _touchBlocker;
        [SerializeField] private GameObject _buffBonusIndicator;
        [SerializeField] private AdvButton _advButton;
        /// <summary>
        /// Coin price of one extra turn, shown on the cost text and charged by BuyBall.
        /// </summary>
        private const int BuyExtraStepCost = 300;
        [SerializeField] private ParticleSystem _particleSystem;

        private Action<BallCategory> _successCallback;
        private Action _denyCallback;

        private UI.ResourceController ResourceController => _resourceController ??= FindObjectOfType<UI.ResourceController>();

        /// <summary>
        /// Chance in percent that the prize ball is a fire ball, indexed by Level.AdditionalBall
        /// clamped to 0..2.
        /// </summary>
        private static readonly int[] FireBonusChanceByStep = { 10, 50, 100 };

        private UI.ResourceController _resourceController;
        private Arkanoid.Level _level;
        /// <summary>
        /// Guards against repeated buy clicks; cleared by Init, by a successful purchase, and when
        /// the shop closes with a positive result.
        /// </summary>
        private bool _isButtonClicked;
        private BallCategory _spinPrizeBallCategory;
        private bool _turnWasBought = false;

        private PauseModalController PauseModalController => _pauseModalController ??= FindObjectOfType<PauseModalController>();

        private PauseModalController _pauseModalController;
        public Action SuccessActionGetTurn;

        private Arkanoid.Level Level => _level ??= FindObjectOfType<Arkanoid.Level>();
        
        /// <summary>
        /// No-op defaults keep both callbacks invokable before Init is called.
        /// </summary>
        public BuyTurnPanel()
        {
            _successCallback = _ => { };
            _denyCallback = () => { };
        }
        /// <summary>
        /// Resets per-offer state; a null callback is replaced by a no-op.
        /// </summary>
        public void Init(Action<BallCategory> successCallback = null, Action denyCallback = null)
        {
            _turnWasBought = false;
            _isButtonClicked = false;
            
            _successCallback = successCallback ?? (_ => { });
            _denyCallback = denyCallback ?? (() => { });

            ResourceController.Show(true);
        }

        private void InitAdvButton()
        {
            var addingTurns = 1;
            // The video button has three states. If the limit is reached and a wait remains, it
            // shows a countdown and is handed InitAdvButton, so this choice is made again.
            // Otherwise, if no video may be viewed, it shows as watched. Otherwise it starts a
            // video whose success grants one turn and closes the panel.
            if (Game.AdvertisingManager.IsVideoAdvLimitExceededOnLevel(AdvTypeOnLevel.ExtraStep) && 
                Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.ExtraStep) > 0)
            {
                _advButton.InitLimitExceeded(addingTurns, () => Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.ExtraStep),
                    InitAdvButton);
            }
            else if (!Game.AdvertisingManager.CanViewVideoAdvOnLevel(AdvTypeOnLevel.ExtraStep))
            {
                _advButton.InitWatched(addingTurns);
            }
            else
            {
                _advButton.Init(addingTurns, () =>
                {
                    var advCb = new AdvCallbacks();
                    advCb.BeforeShowAdv = () =>
                    {
                        // The particle system is hidden while the video plays and shown again
                        // afterwards.
                        if (_particleSystem != null)
                        {
                            _particleSystem.gameObject.SetActive(false);
                        }
                    };
                    advCb.AfterShowAdv = () =>
                    {
                        if (_particleSystem != null)
                        {
                            _particleSystem.gameObject.SetActive(true);
                        }
                    };
                    advCb.OnSuccessShowed = () =>
                    {
                        SuccessfullyGetAdditionalStep(1, ResourceType.VideoAdv);
                        Close();
                    };
                    advCb.OnFailed = () =>
                    {
                        // A failed video marks the button unavailable and grants nothing.
                        _advButton.InitNotAvailable();
                    };
                    Game.AdvertisingManager.ShowVideoOnLevel(advCb, AdvTypeOnLevel.ExtraStep);
                });   
            }
        }

        public override void Show(Action<bool> closeCallback)
        {
            ResourceController.Show(false);
            PauseModalController.HidePauseButton();

            _buyWithCoins.onClick.RemoveAllListeners();
            _buyWithCoins.onClick.AddListener(BuyButtonClick);
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(CloseButtonClick);

            base.Show(closeCallback);
            // Set after base.Show, wrapping closeCallback in a null check so a null argument is
            // never invoked.
            CloseCallback = result => closeCallback?.Invoke(result);
            _costText.text = BuyExtraStepCost.ToString();

            // The prize category is rolled once per Show and reused by the purchase and the
            // success callback. The indicator shows for any non-simple prize.
            _spinPrizeBallCategory = GetBallCategoryByPrizeType();
            _buffBonusIndicator.SetActive(_spinPrizeBallCategory != BallCategory.Simple);
            
            InitAdvButton();
        }

        public override void Close(bool isSuccessClose = true)
        {
            ResourceController.Hide();
            PauseModalController.ShowPauseButton();
            base.Close(isSuccessClose);

            // A bought turn only queues its message here; the message runs when OnClosed calls
            // LevelMessagesManager.Run. A denied close (isSuccessClose false) invokes the deny
            // callback.
            if (_turnWasBought)
            {
                ContinueGame();
            }

            if (!isSuccessClose)
            {
                _denyCallback.Invoke();
            }
        }

        private void ContinueGame()
        {
            // The success callback fires only after the extra-step comic effect finishes;
            // onComplete then releases the message queue.
            Level.LevelMessagesManager.Register(LevelMessageType.ComixEffect, (onComplete) =>
            {
                Level.ComixEffectManager.ShowExtraStep(() =>
                {
                    _successCallback.Invoke(_spinPrizeBallCategory);
                    onComplete.Invoke();
                });
            });
        }

        public override void OnClosed()
        {
            base.OnClosed();
            Level.LevelMessagesManager.Run();
        }

        private void SuccessfullyGetAdditionalStep(int cost, ResourceType resourceType)
        {
            MonoSingleton<DevToDevController>.Instance.SendInAppPurchaseBuyAddStep(cost, resourceType.ToString());

            ResourceController.Hide();
            // The cost argument is only reported to statistics: a video counts as 1, coins as the
            // coin price.
            Player.IncreaseBallCount(_spinPrizeBallCategory, BonusIncreaseType.FreePrize, 1);
            _isButtonClicked = false;
            _turnWasBought = true;
        }

        private void BuyBall()
        {
            var priceItem = new PriceItem{ Count = BuyExtraStepCost, Resource = ResourceType.Coin };

            if (Player.TakeResources(priceItem))
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                SuccessfullyGetAdditionalStep(BuyExtraStepCost, ResourceType.Coin);
                Close();
            }
            else
            {
                // Not enough coins: the shop opens, and its purchase callback retries the charge.
                // If coins are still short, the deny callback runs. Otherwise the turn is granted
                // and its message is queued and run at once, since this panel is already closed.
                var panel = (ShopPanel)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.ShopPanel);
                panel.Init(() =>
                {
                    if (!Player.TakeResources(priceItem))
                    {
                        _denyCallback.Invoke();
                        return;
                    }

                    SuccessfullyGetAdditionalStep(BuyExtraStepCost, ResourceType.Coin);
                    ContinueGame();
                    Level.LevelMessagesManager.Run();
                }, ChestType.None, null);
                MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(panel, result =>
                {
                    // Closing the shop without success hides the resources, shows the pause button
                    // again and denies the turn.
                    if (!result)
                    {
                        ResourceController.Hide();
                        PauseModalController.ShowPauseButton();
                        _denyCallback.Invoke();
                    }
                    else
                    {
                        _isButtonClicked = false;
                    }
                });

                RuntimeManager.PlayOneShot(ButtonNotAvailableEvent);
                // base.Close skips this class's Close, so neither the deny callback nor the
                // bought-turn message fires here; the shop's callbacks handle both outcomes.
                base.Close(false);
            }
        }

        private void BuyButtonClick()
        {
            if (_isButtonClicked)
                return;

            _isButtonClicked = true;
            
            BuyBall();
        }

        private void CloseButtonClick()
        {
            Close(false);
            MonoSingleton<DevToDevController>.Instance.SendNpe_CloseLooseLevel();
        }

        private BallCategory GetBallCategoryByPrizeType()
        {
            var result = BallCategory.Simple;
            // Worked rolls, where Random.Range(0, 100) yields 0..99. AdditionalBall 0 uses 10, so
            // a roll of 0..10 gives Fire; 1 uses 50; 2 or more use 100, which every roll meets.
            // Negative values clamp to index 0.
            var chanceIndex = Mathf.Clamp(Level.AdditionalBall, 0, FireBonusChanceByStep.Length - 1);

            if (UnityEngine.Random.Range(0, 100) <= FireBonusChanceByStep[chanceIndex])
            {
                result = BallCategory.Fire;
            }

            return result;
        }
    }
}
