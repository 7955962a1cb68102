/*
 * Shows the repair cost of a damaged map object, compares it with what the player holds, and
 * offers a repair, a way to find missing items, or a pack to buy. Show fetches the shared panel
 * instance, fills it through Init and then displays it. Build charges the full repair price, marks
 * the object working and runs the caller's callback. Build is reached from the build button, the
 * purchase helper's success action, the not-enough-resources modal and the shop panel. GoToShop
 * reads the pack stored by Init.
 */
using FMODUnity;
using Welvalin.Managers;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class RepairInteractionObjectModal : ModalPanel
    {
        [SerializeField] private TMPro.TextMeshProUGUI _titleText;
        [SerializeField] private TMPro.TextMeshProUGUI _descriptionText;
        [SerializeField] private GameObject _consumableContainer;
        [SerializeField] private Image _consumableImage;
        [SerializeField] private TMPro.TextMeshProUGUI _consumableText;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _buildButton;
        [SerializeField] private InteractionObjectFindButton _findButton;
        [SerializeField] private Transform _priceContainer;
        [SerializeField] private GameObject _priceItemPrefab;
        [SerializeField] private Transform _farmStatsContainer;
        [SerializeField] private TMPro.TextMeshProUGUI _farmDescription;
        [SerializeField] private TMPro.TextMeshProUGUI _farmPerHour;
        [SerializeField] private TMPro.TextMeshProUGUI _farmMaxCount;
        [SerializeField] private ShopItem _shopItem;
        [SerializeField] private PurchaseHelper _purchaseHelper;

        /// <summary>
        /// Starts as a no-op, but Init overwrites it with whatever is passed, including null, which
        /// is why Build invokes it with ?.
        /// </summary>
        private System.Action _afterBuildCallback = () => { };
        private InteractionBaseObject _interactionObject;
        /// <summary>
        /// Set in Init only when resources are short but consumables are enough; GoToShop reads its
        /// chest type.
        /// </summary>
        private Purchasing.PackItemData _choosenPack;

        /// <summary>
        /// Init runs before ShowPanel so the panel already has its content when it appears.
        /// </summary>
        public static RepairInteractionObjectModal Show(InteractionBaseObject interactionObject, System.Action afterBuildCallback = null)
        {
            var modal = (RepairInteractionObjectModal)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.InteractionObjects_RepaireModalPanel);
            modal.Init(interactionObject, afterBuildCallback);
            MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);

            return modal;
        }

        public void Init(InteractionBaseObject interactionObject, System.Action afterBuildCallback = null)
        {
            _interactionObject = interactionObject;
            _afterBuildCallback = afterBuildCallback;
            // Build's bool result is dropped here, so a successful purchase simply attempts the
            // repair again; Close is the helper's other action.
            _purchaseHelper.Init(() => { Build(); }, Close);

            _titleText.text = I2.Loc.ScriptLocalization.Get(_interactionObject.Settings.NameLocalizationKey);
            _descriptionText.text = I2.Loc.ScriptLocalization.Get(_interactionObject.Settings.DamagedDescriptionLocalizationKey);

            PriceItem[] prices = _interactionObject.Settings.RepairPrice.Resources;

            // The panel instance is reused, so old price rows are destroyed first; Unity defers
            // Destroy to the end of the frame, so iterating the children while destroying them is
            // fine.
            foreach (Transform tfm in _priceContainer)
            {
                Destroy(tfm.gameObject);
            }
            _priceContainer.gameObject.SetActive(prices.Length > 0);

            var isResourcesEnough = true;

            // Each cost entry gets its own row, and any entry the player cannot cover clears
            // isResourcesEnough; for example, 5 wood needed with 3 held makes it false.
            foreach (var priceItem in prices)
            {
                var priceItemObject = Instantiate(_priceItemPrefab);
                priceItemObject.SetActive(true);
                var priceItemComponent = priceItemObject.GetComponent<InteractionObjectPriceItem>();
                priceItemComponent.Init(priceItem);

                // SetParent keeps the world transform by default, so rotation and scale are reset
                // and z is zeroed while x and y are kept.
                priceItemObject.transform.SetParent(_priceContainer.transform);
                var savedPosition = priceItemObject.transform.localPosition;
                priceItemObject.transform.localEulerAngles = Vector3.zero;
                priceItemObject.transform.localScale = Vector3.one;
                priceItemObject.transform.localPosition = new Vector3(savedPosition.x, savedPosition.y, 0);

                if (priceItem.Count > Player.GetResources(priceItem.Resource))
                    isResourcesEnough = false;
            }

            RepairConsumable repairConsumable = _interactionObject.Settings.RepairPrice.Consumable;
            // A consumable of None means the repair needs no consumable, which hides its row and
            // leaves isConsumablesEnough true.
            var isConsumableNeeded = repairConsumable.Consumable != InteractionObjectConsumable.None;
            _consumableContainer.SetActive(isConsumableNeeded);

            var isConsumablesEnough = true;
            if (isConsumableNeeded)
            {
                var playerConsumableCount = Player.GetRepairConsumableCount(repairConsumable.Consumable);
                _consumableImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(repairConsumable.Consumable);
                // For 2 needed and 1 held, the held count is shown in the not-enough color.
                _consumableText.text = UiTextColors.CreateFormatedString(repairConsumable.Count, playerConsumableCount);
                isConsumablesEnough = playerConsumableCount >= repairConsumable.Count;
            }

            // Any shortage hides the build button's parent container and shows the find button
            // instead.
            var needToFindResourcesOrConsumables = isConsumablesEnough == false || isResourcesEnough == false;
            _buildButton.gameObject.transform.parent.gameObject.SetActive(!needToFindResourcesOrConsumables);
            _findButton.gameObject.SetActive(needToFindResourcesOrConsumables);

            if (needToFindResourcesOrConsumables)
            {
                // The find button gets the consumable only when consumables are short; otherwise
                // it gets None, so only resources are missing.
                _findButton.Init(!isConsumablesEnough ? repairConsumable.Consumable : InteractionObjectConsumable.None, OnClose);
            }

            // The shop offer appears only when resources alone are short. ClearOnBuy runs before
            // subscribing so handlers do not pile up each time the panel is reused.
            if (!isResourcesEnough && isConsumablesEnough)
            {
                _shopItem.gameObject.SetActive(true);
                _choosenPack = PurchaseManager.GetAppropriatePack(prices);
                
                _shopItem.ClearOnBuy();
                _shopItem.OnBuy += _purchaseHelper.OnBuyItem;
                _shopItem.Init(_choosenPack);
            }
            else
            {
                _shopItem.gameObject.SetActive(false);
            }

            // The object is cast to FarmObject only when its settings say Farm. Only Elixir and
            // Wood set a description, so other resource types keep the previous text.
            var isFarm = _interactionObject.Settings.BuildingType == InteractionObjectType.Farm;
            _farmStatsContainer.gameObject.SetActive(isFarm);
            if (isFarm)
            {
                var farm = (FarmObject)_interactionObject;
                switch (farm.GetSettings().ResourceType)
                {
                    case ResourceType.Elixir:
                        _farmDescription.text = I2.Loc.ScriptLocalization.Main.window_repair_farm_description_elixir;
                        break;
                    case ResourceType.Wood:
                        _farmDescription.text = I2.Loc.ScriptLocalization.Main.window_repair_farm_description_wood;
                        break;
                }

                _farmPerHour.text = string.Format(I2.Loc.ScriptLocalization.Main.window_repair_farm_per_hour, farm.GetPerHour());
                _farmMaxCount.text = string.Format(I2.Loc.ScriptLocalization.Main.window_repair_farm_max_count, farm.GetSettings().MaxResourcesCount);
            }

            // Listeners are replaced rather than added because Init runs again every time the
            // modal is shown.
            _buildButton.onClick.RemoveAllListeners();
            _buildButton.onClick.AddListener(OnBuildButtonClick);

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);
        }

        /// <summary>
        /// Listeners are removed first so a second click cannot repair twice. If Build fails, a
        /// consumable shortage takes priority over a resource shortage when choosing which modal to
        /// open. This modal then closes if it is still open.
        /// </summary>
        private void OnBuildButtonClick()
        {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            _buildButton.onClick.RemoveAllListeners();
            if (Build() == false)
            {
                var ownedRepairConsumableCount = Player.GetRepairConsumableCount(_interactionObject.Settings.RepairPrice.Consumable.Consumable);
                if (ownedRepairConsumableCount < _interactionObject.Settings.RepairPrice.Consumable.Count)
                {
                    //NotEnough consumables
                    var notEnoughConsumableModal = (NotEnoughConsumableModal)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.MapEpisodesScene_NotEnoughBuildConsumableModalPanel);
                    notEnoughConsumableModal.Init(_interactionObject.Settings.RepairPrice);
                    MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(notEnoughConsumableModal);
                }
                else
                {
                    //NotEnough resources
                    var modal = (NotEnoughResourcesModal)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.NotEnoughResources);
                    // The resources modal gets Build as its follow-up, so covering the shortfall
                    // there retries the repair.
                    modal.Init(_interactionObject.Settings.RepairPrice.Resources, () => { Build(); });
                    MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);
                }
            }

            if (IsOpened)
            {
                Close();
            }
        }

        /// <summary>
        /// Closes the panel and also drops the shop item's buy handlers that Init attached.
        /// </summary>
        private void Close()
        {
            Close(true);
            _shopItem.ClearOnBuy();
        }

        /// <summary>
        /// Clears the buy handlers again when the object is disabled by any other path.
        /// </summary>
        private void OnDisable()
        {
            _shopItem.ClearOnBuy();
        }

        /// <summary>
        /// Returns false without touching this object or calling the callback when
        /// Player.TakeResources reports that the price could not be taken.
        /// </summary>
        private bool Build()
        {
            if (Player.TakeResources(_interactionObject.Settings.RepairPrice) == false)
                return false;

            // Once repaired, the build button no longer does anything until the next Init.
            _buildButton.onClick.RemoveAllListeners();
            _interactionObject.SetWorking();
            _afterBuildCallback?.Invoke();

            return true;
        }

        /// <summary>
        /// The shop is given Build as its purchase callback, the chosen pack's chest type, and a
        /// callback that reopens this modal with the same object and callback.
        /// </summary>
        public void GoToShop()
        {
            Close();
            ShopPanel.Show(() => { Build(); }, _choosenPack.ChestType, () => { Show(_interactionObject, _afterBuildCallback); });
        }
    }
}
