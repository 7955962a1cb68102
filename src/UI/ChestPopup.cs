/*
 * Shows a chest's rewards and lets the player claim them, either through this modal or straight
 * into the full-screen reward panel. Open chooses the route, and Init fills the reward item views,
 * the description and the buttons. Advertisement chests claim through a rewarded video and show
 * the remaining wait while not ready; other chests use a plain claim button. Every claim path
 * closes the modal first and then opens the full-screen panel, whose completion runs the caller's
 * onSuccess.
 */
using System;
using Welvalin.App.Advertising;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI.Arkanoid.Spells;
using Welvalin.UI.GetShopItemPanel;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PanelsManager = Shared.Scripts.Panels.PanelsManager;

namespace Welvalin.UI
{
    public class ChestPopup : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private Welvalin.Map.CookingSlots.UI.AdvButtonSimple _advButton;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _claimChestButton;
        [SerializeField] private ResourcesRewardTemplates _resourcesRewardTemplates;

        private ShopItemContent[] _shopItemContents;


        public static void Open(Shared.Scripts.Settings.PriceItem[] priceItems, string description, Action onSuccess, BaseChestObject chest, bool needintermadiateWindow = true)
        {
            // When false, the modal is skipped and onSuccess runs only through the full-screen
            // panel.
            if (needintermadiateWindow)
            {
                var panel = (ChestPopup)PanelsManager.Instance.GetPanel(ModalPanelType.ChestPopup);
                panel.Init(priceItems, description, onSuccess, chest);
                PanelsManager.Instance.ShowPanel(panel);
            }
            else
            {
                ShowFullScreenChestReward(priceItems, onSuccess, chest.ChestType);
            }
        }

        private static void ShowFullScreenChestReward(Shared.Scripts.Settings.PriceItem[] priceItems, Action onSuccess, ChestBonusType chestType)
        {
            // The third argument is false only for advertisement chests; daily chests also get the
            // localized daily description, others pass null.
            FindObjectOfType<TakeShopItemPanel>().Show(priceItems, () =>
            {
                onSuccess?.Invoke();
            }, chestType != ChestBonusType.Adv, chestType == ChestBonusType.Daily ? I2.Loc.ScriptLocalization.Main.modal_chest_daily_desc : null);
        }

        private void InitButtons(Shared.Scripts.Settings.PriceItem[] priceItems, Action onSuccess, BaseChestObject chest)
        {
            // Shared by the claim button and the video success callback, so both end the same way.
            Action closeAndPerform = () =>
            {
                Close();
                ShowFullScreenChestReward(priceItems, onSuccess, chest.ChestType);
            };
            if (chest.ChestType == ChestBonusType.Adv)
            {
                _claimChestButton.gameObject.SetActive(false);
                _advButton.gameObject.SetActive(true);
                if (chest.IsReadyToOpen())
                {
                    _advButton.Init(() =>
                    {
                        // A failed video leaves the modal open and marks the button as
                        // unavailable.
                        Shared.Scripts.Game.AdvertisingManager.ShowVideoOnEpisode(new AdvCallbacks { OnSuccessShowed = closeAndPerform, OnFailed = () => { _advButton.InitNotAvailable(); } }, EpisodeAdvPlacement.AdvChest);
                    });
                }
                else
                {
                    // Passes the remaining seconds; the callback re-runs InitButtons, which
                    // re-checks readiness and can switch to the video button.
                    _advButton.InitLimitExceeded(chest.SecondsToChestReady, () =>
                    {
                        InitButtons(priceItems, onSuccess, chest);
                    });
                }
            }
            else
            {
                _advButton.gameObject.SetActive(false);
                _claimChestButton.gameObject.SetActive(true);
                _claimChestButton.onClick.RemoveAllListeners();
                _claimChestButton.onClick.AddListener(() =>
                {
                    closeAndPerform();
                });
            }
        }

        public void Init(Shared.Scripts.Settings.PriceItem[] priceItems, string description, Action onSuccess, BaseChestObject chest)
        {
            // One item view per price item; PackItemData.Items is indexed with the same bounds, so
            // it must hold at least as many entries.
            _shopItemContents = _resourcesRewardTemplates.Init(priceItems.Length);
            // ChestType.Daily is used here for every chest, whatever chest.ChestType is.
            var packItemData = new PackItemData(ChestType.Daily, priceItems);
            for (int i = 0; i < priceItems.Length; i++)
            {
                _shopItemContents[i].Init(packItemData.Items[i]);
            }

            _descriptionText.text = description;
            // Clearing first keeps repeated Init calls from stacking handlers; the close button
            // does not invoke onSuccess.
            _closeButton.onClick.RemoveAllListeners();

            _closeButton.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close();
            });

            InitButtons(priceItems, onSuccess, chest);
            ResourcesRewardTemplates.UpdateState(true, _shopItemContents);
        }
    }
}
