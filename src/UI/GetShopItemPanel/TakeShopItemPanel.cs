/*
 * Presents a chest reward: it shows the matching chest, flies each item from the chest into its
 * reward slot, and lets the player take the rewards or, if enabled, watch a video to double them.
 * A public Show fills the item data through Init, then activates the root, the matching chest and
 * its sound, and registers the panel as an overscreen. OnOpened must come after that; it activates
 * the slots, starts the chest-to-slot animations and wires the take and ad buttons. Taking, by
 * button or by Escape, flies resources out of the slots and closes the panel after a short delay.
 * Closing hides the root, fires the chest close trigger and runs the close callback. Two seconds
 * later it adjusts the music and unregisters the overscreen.
 */
using System;
using System.Collections;
using System.Linq;
using I2.Loc;
using Welvalin.App.Advertising;
using Welvalin.FlyingResources;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Managers;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.GetShopItemPanel
{
    public class TakeShopItemPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private Button _takeButton;
        [SerializeField] private AdvButtonSimple _advButton;
        [SerializeField] private ResourcesRewardTemplates _resourcesRewardTemplates;
        [SerializeField] private ShopChestItem[] _chests;
        [SerializeField] private TextMeshProUGUI _caption;

        private PackItemData _itemData;
        private ShopItemContent[] _currentShopItemContents;
        private Action _onClosePanelCallback;
        /// <summary>
        /// Set on the first take so the button and Escape cannot trigger the take more than once
        /// per opening; OnOpened resets it.
        /// </summary>
        private bool _onTakeButtonClicked;
        private FMOD.Studio.EventInstance _musicEv;
        private bool _needAdvButton;

        /// <summary>
        /// Both buttons start hidden; OnOpened shows the take button and InitAdvButton decides
        /// about the ad button. One reward slot is created per item, and slot indices match
        /// _itemData.Items.
        /// </summary>
        private void Init(PackItemData itemData, Action onClosePanelCallback = null, bool needAdvButton = false, string caption = null)
        {
            _takeButton.gameObject.SetActive(false);
            _advButton.gameObject.SetActive(false);
            
            _onClosePanelCallback = onClosePanelCallback;
            _needAdvButton = needAdvButton;

            _itemData = itemData;
            
            _currentShopItemContents = _resourcesRewardTemplates.Init(_itemData.Items.Length);

            if (caption == null)
            {
                _caption.gameObject.SetActive(false);
            }
            else
            {
                _caption.gameObject.SetActive(true);
                _caption.text = caption;
            }
        }
        
        private void InitAdvButton()
        {
            // The ad button appears only when the caller asked for it, the double-reward placement
            // is enabled on the episode and its video limit is not yet reached.
            var show = _needAdvButton && Game.AdvertisingManager.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.DoubleChestReward) && !Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.DoubleChestReward);
            if (!show)
            {
                return;
            }

            _advButton.Init(() =>
            {
                // A watched video doubles the rewards; a failed one switches the button to its
                // not-available state.
                Game.AdvertisingManager.ShowVideoOnEpisode(new AdvCallbacks
                {
                    OnSuccessShowed = BoostReward,
                    OnFailed = () => _advButton.InitNotAvailable()
                }, EpisodeAdvPlacement.DoubleChestReward);
            }, ScriptLocalization.Main.modal_end_level_double_bonus);
        }

        /// <summary>
        /// Each count is doubled, and resource items are credited with the original amount, which
        /// is the added half: a count of 50 becomes 100 and 50 more is given. Each slot then
        /// animates from the old value to the new one.
        /// </summary>
        private void BoostReward()
        {
            for (var i = 0; i < _itemData.Items.Length; i++)
            {
                var startFrom = _itemData.Items[i].Count;

                _itemData.Items[i].Count *= 2;
                if (_itemData.Items[i] is ResourceContentItem resourceItem)
                {
                    Player.AddResources(resourceItem.ResourceType, startFrom);
                }
                
                AnimateResource(_currentShopItemContents[i], _itemData.Items[i], startFrom);
            }
            
            _advButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets the slot to the item, shows startFrom, and flies the difference between the item
        /// count and startFrom from the open chest to the slot; only resource and spell items fly.
        /// </summary>
        private void AnimateResource(ShopItemContent content, PackContentItem item, int startFrom = 0)
        {
            content.Init(item);
            content.SetCurrentValue(startFrom);
            
            // The chest is looked up by the panel's chest type, the same one Show activated.
            var shopChestItem = _chests.FirstOrDefault(x => x.ChestType == _itemData.ChestType);
            var chest = shopChestItem.GameObject.GetComponent<RectTransform>();
            
            switch (item.Type)
            {
                case PackItemType.Resource:
                {
                    var resourceItem = (ResourceContentItem) item;

                    MonoSingleton<FlyingResourcesManager>.Instance.Spawn(item.Count - startFrom, resourceItem.ResourceType,
                        chest, content.RectTransform, content.Changed);
                    break;
                }
                case PackItemType.Spell:
                {
                    var spellItem = (SpellContentItem) item;

                    MonoSingleton<FlyingResourcesManager>.Instance.Spawn(item.Count - startFrom, spellItem.SpellCategory,
                        chest, content.RectTransform, content.Changed);
                    break;
                }
            }
        }

        private void StartResourcesAnimation()
        {
            for (int i = 0; i < _itemData.Items.Length; i++)
            {
                AnimateResource(_currentShopItemContents[i], _itemData.Items[i]);
            }
        }

        public void OnOpened()
        {
            ResourcesRewardTemplates.UpdateState(true, _currentShopItemContents);
            StartResourcesAnimation();
            _onTakeButtonClicked = false;
            _takeButton.gameObject.SetActive(true);
            _takeButton.onClick.RemoveAllListeners();
            _takeButton.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
                OnTakeButtonClick();
            });
            
            if (_needAdvButton)
            {
                InitAdvButton();
            }
        }

        private void OnTakeButtonClick()
        {
            if (_onTakeButtonClicked)
            {
                return;
            }

            _onTakeButtonClicked = true;
            
            for (int i = 0; i < _itemData.Items.Length; i++)
            {
                // Only resource items fly out on take; spell items are skipped here.
                if (_itemData.Items[i].Type != PackItemType.Resource)
                {
                    continue;
                }
                
                MonoSingleton<FlyingResourcesManager>.Instance.Spawn(_itemData.Items[i].Count, 
                    ((ResourceContentItem) _itemData.Items[i]).ResourceType, _currentShopItemContents[i].RectTransform);
            }

            _takeButton.gameObject.SetActive(false);
            _advButton.gameObject.SetActive(false);

            CoroutineManager.RunWithDelay(Close, 0.3f);
        }

        public void Show(PriceItem[] priceItems, Action onClosePanelCallback = null, bool needAdvButton = false, string caption = null)
        {
            // This overload ignores the call while the panel is already open and always treats the
            // reward as a daily chest.
            if (_root.activeInHierarchy)
            {
                return;
            }

            var itemData = new PackItemData(ChestType.Daily, priceItems);
            
            Init(itemData, onClosePanelCallback, needAdvButton, caption);
            Show();
        }

        public void Show(PackItemData itemData, Action onClosePanelCallback = null, bool needAdvButton = false)
        {
            Init(itemData, onClosePanelCallback, needAdvButton);
            Show();
        }

        private void Show()
        {
            _root.SetActive(true);
            
            for (var i = 0; i < _chests.Length; i++)
            {
                if (_chests[i].ChestType != _itemData.ChestType)
                {
                    _chests[i].GameObject.SetActive(false);
                    continue;
                }
                
                _chests[i].GameObject.SetActive(true);
                
                // Only the matching chest plays a sound. Releasing right after start lets FMOD
                // free the instance once it stops, which is why ClosePanel checks isValid first.
                _musicEv = FMODUnity.RuntimeManager.CreateInstance(_chests[i].SoundEvent);
                _musicEv.start();
                _musicEv.release();
            }

            MonoSingleton<PanelsManager>.Instance.OnOverscreenOpen(this);
        }

        private IEnumerator ClosePanel()
        {
            yield return new WaitForSeconds(2f);
            
            if (_musicEv.isValid())
            {
                // For a daily chest the music keeps playing and its OnMap parameter is set to 1;
                // music for any other chest fades out.
                if (_itemData.ChestType == ChestType.Daily)
                {
                    _musicEv.setParameterValue("OnMap", 1f);
                }
                else
                {
                    _musicEv.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
            }
            
            MonoSingleton<PanelsManager>.Instance.OnOverscreenClose(this);
        }
        private void Close()
        {
            // Because of ClosePanel's two-second wait, the overscreen is unregistered and the
            // music changed well after the root is hidden and the callback has run.
            StartCoroutine(ClosePanel());
            
            _takeButton.gameObject.SetActive(false);

            ResourcesRewardTemplates.UpdateState(false, _currentShopItemContents);

            _root.SetActive(false);
            
            for (int i = 0; i < _chests.Length; i++)
            {
                if (_chests[i].ChestType != _itemData.ChestType)
                {
                    continue;
                }
                
                _chests[i].Animator.SetTrigger("Close");
            }
            
            _onClosePanelCallback?.Invoke();
        }

        protected void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && _root.activeInHierarchy)
            {
                // Escape acts like the take button, including its once-only guard.
                OnTakeButtonClick();
            }
        }
    }
}
