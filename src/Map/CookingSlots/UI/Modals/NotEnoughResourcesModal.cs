/*
 * Modal that lists how much of each resource the player is short of and offers a way into the
 * shop. Each NotEnoughResourcesItem is a row bound to one ResourceType. Init hides every row, then
 * shows only the rows whose price exceeds what the player holds.
 */
using System;
using System.Linq;
using FMODUnity;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
   public class NotEnoughResourcesItem : MonoBehaviour
   {
      [SerializeField]
      private ResourceType _resourceType;

      [SerializeField]
      private TMPro.TextMeshProUGUI _countText;

      public ResourceType ResourceType => _resourceType;

      public void Init(int needed)
      {
         gameObject.SetActive(true);
         _countText.text = needed.ToString();
      }
   }

   public class NotEnoughResourcesModal : ModalPanel
   {
      [SerializeField]
      private Button _buyButton;

      [SerializeField]
      private Button _closeButton;

      [SerializeField]
      private NotEnoughResourcesItem[] _items;

      private Action _onBuyShopItemCallback;

      public void Init(PriceItem realPrice, Action onBuyShopItemCallback = null)
      {
         // Wraps a single price so both overloads share the array logic.
         var priceArray = new []{realPrice};
         Init(priceArray, onBuyShopItemCallback);
      }

      public void Init(PriceItem[] realPrice, Action onBuyShopItemCallback = null)
      {
         _onBuyShopItemCallback = onBuyShopItemCallback;

         foreach (var item in _items)
         {
            item.gameObject.SetActive(false);
         }

         foreach (var price in realPrice)
         {
            var playerCount = Player.GetResources(price.Resource);
            // Negative means a shortfall; for example, 40 owned against a price of 100 gives -60
            // and the row shows 60. Covered resources, or resources with no matching row, show
            // nothing.
            int deficit = playerCount - price.Count;

            if (deficit < 0)
            {
               var item = _items.FirstOrDefault(x => x.ResourceType == price.Resource);

               if (item == null)
               {
                  continue;
               }

               item.Init(Mathf.Abs(deficit));
            }
         }

         _closeButton.onClick.RemoveAllListeners();
         _closeButton.onClick.AddListener(OnClose);

         _buyButton.onClick.RemoveAllListeners();
         // Buying closes this modal, clears the buy listeners so a second tap does nothing, and
         // opens the shop with the callback given to Init.
         _buyButton.onClick.AddListener(() =>
         {
            Close(true);
            _buyButton.onClick.RemoveAllListeners();
            RuntimeManager.PlayOneShot(BuyEvent);
            ShopPanel.Show(_onBuyShopItemCallback);
         });
      }
   }
}
