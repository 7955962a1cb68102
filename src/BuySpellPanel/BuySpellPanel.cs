/*
 * Shows a modal that sells packs of one spell category for coins or grants a single spell for
 * watching a video ad. Init must run before Show, because the chosen category drives the texts,
 * the pack list and the ad type. Show fills `_currentSpellPacks` through RefreshView and wires
 * each buy button to BuySpell by its index. A coin purchase activates the spell at once and closes
 * the panel. If the player is short of coins, the panel hands over to the shop and is shown again
 * from there. Close and OnClosed share `_needUnpause`, so the level is unpaused only after the
 * panel has finished closing.
 */
using System;
using I2.Loc;
using JetBrains.Annotations;
using FMODUnity;
using Welvalin.App.Advertising;
using Welvalin.Arkanoid;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI.Arkanoid.Spells;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using Shared.Scripts.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.BuySpellPanel
{
    using Level = Welvalin.Arkanoid.Level;

    public class BuySpellPanel : ModalPanel
    {
        [SerializeField] private BuySpellButton[] _buySpellButtons;
        [SerializeField] private TextMeshProUGUI _spellName;
        [SerializeField] private TextMeshProUGUI _spellDescription;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Transform _touchBlocker;
        [SerializeField] private AdvButton _advButton;
        [SerializeField] private ParticleSystem _particleSystem;

        /// <summary>
        /// Called from Close only when `_isSpellPurchased` is set, whether the spell came from
        /// coins or from an ad reward.
        /// </summary>
        private Action _onBuyCallback;
        private SpellCategory _currentSpellCategory;
        private Welvalin.Shared.Scripts.GlobalBalance.SpellPack[] _currentSpellPacks;
        /// <summary>
        /// This latch stops a second buy click from being handled. Only Show clears it, so after
        /// one click the buttons stay inert until the panel is shown again.
        /// </summary>
        private bool _buyButtonClicked;

        private Welvalin.UI.ResourceController _resourceController;

        /// <summary>
        /// Found once with FindObjectOfType and cached in the backing field, so the scene is
        /// searched only on first use.
        /// </summary>
        private Welvalin.UI.ResourceController ResourceController =>
            _resourceController ??
            (_resourceController = UnityEngine.Object.FindObjectOfType<Welvalin.UI.ResourceController>());

        private Welvalin.UI.Arkanoid.Pause.PauseModalController _pauseModalController;

        private Welvalin.UI.Arkanoid.Pause.PauseModalController PauseModalController => _pauseModalController ??
                                                                                         (_pauseModalController = FindObjectOfType<PauseModalController>());

        /// <summary>
        /// Set by a coin purchase or an ad reward, and cleared only in Init.
        /// </summary>
        private bool _isSpellPurchased;
        private Level _level;
        /// <summary>
        /// Close(false) sets this and OnClosed reads it. Only Init clears it.
        /// </summary>
        private bool _needUnpause;

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        /// <summary>
        /// Init stores the category and callback and resets the per-session flags, so it must run
        /// before Show.
        /// </summary>
        public void Init(SpellCategory category, Action onBuyCallback)
        {
            _currentSpellCategory = category;
            ResourceController.Show(true);
            _onBuyCallback = onBuyCallback;
            _isSpellPurchased = false;
            _needUnpause = false;
        }

        public void BuySpell(int buttonId)
        {
            // Once a click has been handled, later clicks are ignored until Show resets the latch.
            if (_buyButtonClicked)
            {
                return;
            }

            _buyButtonClicked = true;

            // For example, with 120 coins and a pack price of 100 the purchase goes through and
            // leaves 20 coins; with 90 coins the else branch opens the shop.
            if (Player.Coin >= _currentSpellPacks[buttonId].Price)
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);

                DevToDevController.Instance.SendInAppPurchaseSpell(_currentSpellPacks[buttonId],
                    ResourceType.Coin.ToString());
                Player.Coin -= _currentSpellPacks[buttonId].Price;
                Player.IncreaseSpell(_currentSpellCategory, _currentSpellPacks[buttonId].Count);
                _isSpellPurchased = true;

                // Refreshes every spell controller under the panel's parent, inactive ones
                // included. Only the bought category gets its use tip enabled.
                foreach (var spellController in transform.parent.GetComponentsInChildren<AbstractSpellController>(true))
                {
                    bool isUseTipAllow = _currentSpellCategory == spellController.Spell.SpellCategory;
                    spellController.View.Refresh(isUseTipAllow);
                }
                
                {
                    // Buying also casts the spell at once: the level's controller for this
                    // category is activated and its view refreshed with the tip off.
                    var spellController = Level.GetSpellControllerByCategory(_currentSpellCategory);
                    spellController.Spell.Activate();
                    spellController.View.Refresh(false);
                }

                // Close(false) sets `_needUnpause` and fires the buy callback, because
                // `_isSpellPurchased` is now true.
                Close(false);
            }
            else
            {
                // Calling base.Close skips this class's Close override. The resource bar therefore
                // stays up, the pause button stays hidden and no buy callback fires while the shop
                // is open.
                base.Close();
                // The first delegate shows this panel again through PanelsManager. On a false
                // result, the result delegate hides the resource bar and unpauses the level, and
                // it restores the pause button if a pause controller exists.
                ShopPanel.Show(() => { PanelsManager.Instance.ShowPanel(this); },
                    ChestType.None, null, result =>
                    {
                        if (!result)
                        {
                            ResourceController.Hide();
                            this.Level.Unpause();
                        }
                        if (PauseModalController != null)
                        {
                            PauseModalController.ShowPauseButton();
                        }
                    });

                RuntimeManager.PlayOneShot(ButtonNotAvailableEvent);
            }
        }

        /// <summary>
        /// Show can run repeatedly on the same panel, for example after coming back from the shop.
        /// That is why every listener below is removed before it is added; otherwise handlers would
        /// stack up on each button.
        /// </summary>
        public override void Show(Action<bool> closeCallback)
        {
            ResourceController.Show(false);
            PauseModalController.HidePauseButton();
            _buyButtonClicked = false;
            base.Show(closeCallback);
            // RefreshView fills `_currentSpellPacks`, which BuySpell indexes by button index.
            RefreshView();
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => { Close(false); });

            InitAdvButton();

            for (int i = 0; i < _buySpellButtons.Length; i++)
            {
                _buySpellButtons[i].Button.onClick.RemoveAllListeners();
                // A for-loop variable is shared by all iterations. Without this copy, every
                // closure would see the final value of i, which equals `_buySpellButtons.Length`.
                var buttonIndex = i;
                _buySpellButtons[i].Button.onClick.AddListener(() => { BuySpell(buttonIndex); });
            }
        }

        /// <summary>
        /// Puts the ad button into one of three states: waiting out the limit, already watched, or
        /// ready to watch.
        /// </summary>
        private void InitAdvButton()
        {
            _advButton.ResetSprite(SpriteManager.Instance.LoadSprite(_currentSpellCategory));

            int rewardCount = 1;
            AdvTypeOnLevel advType = global::Welvalin.App.Advertising.AdvertisingManager.GetAdvTypeBySpellCategory(_currentSpellCategory);
            // The countdown state is used only when the level's video limit is reached and the
            // wait time is still positive. Otherwise the check falls through to the
            // watch-availability test.
            if (global::Welvalin.Shared.Scripts.Game.AdvertisingManager.IsVideoAdvLimitExceededOnLevel(advType) &&
                global::Welvalin.Shared.Scripts.Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(advType) > 0)
            {
                // Passes a getter for the remaining time and this method itself, so the button can
                // rebuild its state later.
                _advButton.InitLimitExceeded(rewardCount,
                    () => global::Welvalin.Shared.Scripts.Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(
                        advType), InitAdvButton);
            }
            else if (!global::Welvalin.Shared.Scripts.Game.AdvertisingManager.CanViewVideoAdvOnLevel(_currentSpellCategory))
            {
                _advButton.InitWatched(rewardCount);
            }
            else
            {
                // Only this branch lets the player start a video. A reward of 1 matches the single
                // spell granted in SuccessfullyGetAdditionalSpellAfterVideoAdv.
                _advButton.Init(rewardCount, delegate
                {
                    var callbacks = new AdvCallbacks
                    {
                        BeforeShowAdv = delegate
                        {
                            // The particle object is hidden while the ad plays and restored in
                            // AfterShowAdv. It may be unassigned, hence the null checks.
                            if (_particleSystem != null)
                            {
                                _particleSystem.gameObject.SetActive(false);
                            }
                        },
                        AfterShowAdv = delegate
                        {
                            if (_particleSystem != null)
                            {
                                _particleSystem.gameObject.SetActive(true);
                            }
                        },
                        OnSuccessShowed = SuccessfullyGetAdditionalSpellAfterVideoAdv,
                        OnFailed = delegate
                        {
                            // A failed ad leaves the button in its not-available state.
                            _advButton.InitNotAvailable();
                        }
                    };
                    global::Welvalin.Shared.Scripts.Game.AdvertisingManager.ShowVideoOnLevel(callbacks, advType);
                }, null);
            }
        }

        /// <summary>
        /// Grants exactly one spell and records it against the category's first pack, with VideoAdv
        /// as the currency. Unlike a coin purchase, the panel stays open and the spell is not
        /// activated. The view and ad button are rebuilt because the ad limit may now be reached.
        /// </summary>
        private void SuccessfullyGetAdditionalSpellAfterVideoAdv()
        {
            DevToDevController.Instance.SendInAppPurchaseSpell(
                _currentSpellPacks[0], ResourceType.VideoAdv.ToString());
            Player.IncreaseSpell(_currentSpellCategory, 1);
            _isSpellPurchased = true;
            RefreshView();
            InitAdvButton();
        }

        [UsedImplicitly]
        public override void Close(bool isSuccessClose = true)
        {
            // Restores the resource bar and the pause button that Show hid.
            ResourceController.Hide();
            PauseModalController.ShowPauseButton();
            base.Close(isSuccessClose);

            // Only a close that is not a success asks for an unpause. The unpause itself is
            // applied later, in OnClosed.
            if (!isSuccessClose)
            {
                _needUnpause = true;
            }

            if (_isSpellPurchased)
            {
                _onBuyCallback();
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();

            if (_needUnpause)
            {
                this.Level.Unpause();
            }
        }

        /// <summary>
        /// Sets the localized name and description for the category; categories that are not listed
        /// get empty texts. It then reloads the packs and prices into the buttons.
        /// </summary>
        private void RefreshView()
        {
            switch (_currentSpellCategory)
            {
                case SpellCategory.Bombing:
                    _spellName.text = ScriptLocalization.Main.name_spell_airstrike;
                    _spellDescription.text = ScriptLocalization.Main.desc_spell_airstrike;
                    break;
                case SpellCategory.Wall:
                    _spellName.text = ScriptLocalization.Main.name_spell_sheld;
                    _spellDescription.text = ScriptLocalization.Main.desc_spell_sheld;
                    break;
                case SpellCategory.SlowTime:
                    _spellName.text = ScriptLocalization.Main.name_spell_stasis;
                    _spellDescription.text = ScriptLocalization.Main.desc_spell_stasis;
                    break;
                case SpellCategory.Earthshake:
                    _spellName.text = ScriptLocalization.Main.name_spell_eartquake;
                    _spellDescription.text = ScriptLocalization.Main.desc_spell_eartquake;
                    break;
                default:
                    _spellName.text = string.Empty;
                    _spellDescription.text = string.Empty;
                    break;
            }

            var sprite = SpriteManager.Instance.LoadSprite(_currentSpellCategory);
            _currentSpellPacks = GlobalBalance.GetSpellPackPrices(_currentSpellCategory);
            // The loop runs over the packs, so `_buySpellButtons` must have at least as many
            // entries. BuySpell also reads `_currentSpellPacks` by button index, so every wired
            // button needs a pack at that index.
            for (int i = 0; i < _currentSpellPacks.Length; i++)
            {
                _buySpellButtons[i].SetParameters(sprite, _currentSpellPacks[i].Price, _currentSpellPacks[i].Count);
            }

            // The touch blocker is switched off only after the buttons have their pack data.
            _touchBlocker.gameObject.SetActive(false);
        }
    }
}
