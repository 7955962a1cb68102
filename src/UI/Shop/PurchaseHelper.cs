/*
 * Runs a shop purchase from a button press to the reward: OnBuyItem shows a waiting indicator and
 * asks PurchaseManager to buy the pack, and PurchaseManager's completion or error event,
 * subscribed only while enabled, hides the indicator. On completion the pack's resources and
 * spells go to the player, the player is marked paying, map and player saves are written, the
 * payment is reported to DevToDev and the reward panel opens. Init supplies the callbacks used
 * after a completed purchase.
 */
using System;
using UnityEngine;

namespace Welvalin.UI.Shop
{
    using Managers;
    using Purchasing;
    using Services.DevToDevStatistic;
    using UI.GetShopItemPanel;

    public class PurchaseHelper : MonoBehaviour
    {
        [SerializeField] private GameObject _waitingIndicator;

        private Action _onBuyOkCallback;
        private Action _closeCallback;
        /// <summary>
        /// True only while enabled with at least one pack item and an initialised purchasing
        /// system; a completed purchase clears it, so further buys are ignored until the component
        /// is re-enabled.
        /// </summary>
        private bool _isPurchaseAllowed;


        public void Init(Action onBuyOkCallback = null, Action closeCallback = null)
        {
            _onBuyOkCallback = onBuyOkCallback;
            _closeCallback = closeCallback;
        }

        protected void OnEnable()
        {
            Shared.Scripts.Game.PurchaseManager.OnPurchaseCompleted += PurchaseManagerOnOnPurchaseCompleted;
            Shared.Scripts.Game.PurchaseManager.OnPurchaseError += PurchaseManagerOnOnPurchaseError;
            _isPurchaseAllowed = Shared.Scripts.Game.PurchaseManager.PackItems.Length > 0 &&
                                 Shared.Scripts.Game.PurchaseManager.IsPurchasingInitialized();
        }

        protected void OnDisable()
        {
            Shared.Scripts.Game.PurchaseManager.OnPurchaseCompleted -= PurchaseManagerOnOnPurchaseCompleted;
            Shared.Scripts.Game.PurchaseManager.OnPurchaseError -= PurchaseManagerOnOnPurchaseError;
            _isPurchaseAllowed = false;
        }

        private void PurchaseManagerOnOnPurchaseCompleted(SuccessPurchaseData successPurchaseData)
        {
            if (_waitingIndicator != null)
            {
                _waitingIndicator.SetActive(false);
            }

            SavePurchaseAndOpenReward(successPurchaseData, _onBuyOkCallback);
            // The close callback runs after the reward panel is opened; the buy-ok callback is
            // handed to that panel as its own close callback.
            _closeCallback?.Invoke();
            _isPurchaseAllowed = false;
        }

        /// <summary>
        /// Public and static so a purchase completed outside this component can also be granted;
        /// the reward panel is found in the scene by type.
        /// </summary>
        public static void SavePurchaseAndOpenReward(SuccessPurchaseData successPurchaseData,
            Action closeCallback = null)
        {
            SavePackItemResources(successPurchaseData);

            TakeShopItemPanel panel = FindObjectOfType<TakeShopItemPanel>();
            panel.Show(successPurchaseData.PackItemData, closeCallback, false);
        }

        private static void SavePackItemResources(SuccessPurchaseData successPurchaseData)
        {
            foreach (PackContentItem packContentItem in successPurchaseData.PackItemData.Items)
            {
                // Only Resource and Spell items are granted; other item types fall through the
                // switch.
                switch (packContentItem.Type)
                {
                    case PackItemType.Resource:
                        ResourceContentItem resourceContentItem = (ResourceContentItem)packContentItem;
                        Shared.Scripts.Game.Player.AddResources(resourceContentItem.ResourceType, resourceContentItem.Count, false);
                        break;
                    case PackItemType.Spell:
                        SpellContentItem spellContentItem = (SpellContentItem)packContentItem;
                        Shared.Scripts.Game.Player.Spells[spellContentItem.SpellCategory] += spellContentItem.Count;
                        break;
                }
            }

            // Saves run after all items are added so both save files include the whole pack.
            Shared.Scripts.Game.Player.MarkUserAsPaying();
            Shared.Scripts.Game.SaveManager.MapSaveController.Save();
            Shared.Scripts.Game.SaveManager.PlayerSaveController.Save();

            DevToDevController.Instance.SendRealPayment(
                successPurchaseData.TransactionId,
                successPurchaseData.Price,
                successPurchaseData.ProductId,
                successPurchaseData.InAppCurrencyIsoCode);
        }

        private void PurchaseManagerOnOnPurchaseError()
        {
            _waitingIndicator.SetActive(false);
        }

        public void OnBuyItem(PackItemData packItemData)
        {
            if (!_isPurchaseAllowed)
            {
                return;
            }

            _waitingIndicator.SetActive(true);
            Shared.Scripts.Game.PurchaseManager.BuyPack(packItemData);
        }
    }
}
