/*
 * Builds and runs the purchase panel. The static Show resets each pack's selection unless asked
 * not to, then calls Init and asks PanelsManager to display the panel. When shown, the panel takes
 * one ShopItem per pack from a reusable pool, wires it to purchase and expand events, and expands
 * the item whose chest type matches the requested one; closing returns every item to the pool.
 * Expanding an item starts a coroutine that scrolls the list until that item lines up with a
 * target rect. Opening tweens the scroll to the preselected item. Init must run before Show,
 * because Show reads the chest type that Init stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI.Shop.Enums;
using Shared.Scripts.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    public class ShopPanel : ModalPanel
    {
        [SerializeField] private ShopItem _prefab;
        [SerializeField] private RectTransform _container;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private float _speed;
        [SerializeField] private float _maxTime;
        [SerializeField] private RectTransform _targetRect;
        [SerializeField] private Transform _loadingTransform;
        [SerializeField] private Transform _noInternetConnectionTransform;
        [SerializeField] private Transform _initErrorTransform;
        [SerializeField] private PurchaseHelper _purchaseHelper;

        private static IStoreController _storeController;
        private static IExtensionProvider _storeExtensionProvider;

        /// <summary>
        /// Pool of inactive ShopItems that ClearItems fills and Show drains, so reopening the panel
        /// reuses objects instead of instantiating new ones.
        /// </summary>
        private readonly Queue<ShopItem> _queue = new Queue<ShopItem>();
        private ShopItem[] _shopItems;
        private Coroutine _coroutine;
        /// <summary>
        /// Index of the pack to expand and scroll to; -1 means none, and OnOpened clamps it to 0.
        /// </summary>
        private int _chestIndexToExpandWhenOpen;
        private ChestType _chestTypeToExpandWhenOpen;

        public static void Show(Action onBuyOkCallback = null, ChestType selectedChestType = ChestType.None, Action onCancel = null,
                                Action<bool> openResultCallback = null, bool allowChangeContent = false)
        {
            // With allowChangeContent false, every pack starts again at SelectedIndex 0.
            if (!allowChangeContent)
            {
                foreach (PackItemData packItemData in PurchaseManager.PackItems)
                {
                    packItemData.SelectedIndex = 0;
                }
            }
            var shopPanel = (ShopPanel) PanelsManager.Instance.GetPanel(ModalPanelType.ShopPanel);
            shopPanel.Init(onBuyOkCallback, selectedChestType, onCancel);
            PanelsManager.Instance.ShowPanel(shopPanel, openResultCallback);
        }

        public void Init(Action onBuyOkCallback = null, ChestType selectedChestType = ChestType.None, Action onCancel = null)
        {
            OnCancelAction = onCancel;
            _loadingTransform.gameObject.SetActive(true);
            _noInternetConnectionTransform.gameObject.SetActive(false);
            _initErrorTransform.gameObject.SetActive(false);
            // The second argument lets the helper close this panel.
            _purchaseHelper.Init(onBuyOkCallback, () => { Close(); });
            _chestIndexToExpandWhenOpen = -1;
            _chestTypeToExpandWhenOpen = selectedChestType;
        }

        public override void Show(Action<bool> closeCallback)
        {
            base.Show(closeCallback);

            ClearItems();
            if (PurchaseManager.PackItems.Length > 0 && PurchaseManager.IsPurchasingInitialized())
            {
                _shopItems = new ShopItem[PurchaseManager.PackItems.Length];
                for (int i = 0; i < _shopItems.Length; i++)
                {
                    // Reuses a pooled item when one exists, otherwise clones the prefab.
                    _shopItems[i] = _queue.Count <= 0 ? Instantiate(_prefab) : _queue.Dequeue();
                    _shopItems[i].gameObject.SetActive(true);
                    _shopItems[i].RectTransform.SetParent(_container);
                    _shopItems[i].RectTransform.localScale = Vector3.one;
                    _shopItems[i].RectTransform.localPosition = Vector3.zero;
                    _shopItems[i].OnOpen += OnShopItemOpened;
                    _shopItems[i].OnClose += OnShopItemClosed;
                    // Clears any earlier buy handlers first, so each item ends up with a single
                    // purchase handler.
                    _shopItems[i].ClearOnBuy();
                    _shopItems[i].OnBuy += _purchaseHelper.OnBuyItem;
                    _shopItems[i].Init(PurchaseManager.PackItems[i]);

                    // If several packs match, each one is expanded but only the last index is kept
                    // for the opening scroll.
                    if (PurchaseManager.PackItems[i].ChestType == _chestTypeToExpandWhenOpen)
                    {
                        _chestIndexToExpandWhenOpen = i;
                        _shopItems[_chestIndexToExpandWhenOpen].OnExpand();
                    }
                }
                _loadingTransform.gameObject.SetActive(false);
            }
            else
            {
                // When there are no packs or purchasing is not initialized, the error overlay
                // replaces the loading indicator.
                _loadingTransform.gameObject.SetActive(false);
                _initErrorTransform.gameObject.SetActive(true);
            }
        }

        public override void Close(bool isSuccessClose = true)
        {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            base.Close(isSuccessClose);
        }

        public override void OnClose()
        {
            base.OnClose();
            ClearItems();
        }

        private void ClearItems()
        {
            if (_shopItems == null)
                return;
            foreach (ShopItem shopItem in _shopItems)
            {
                // Reparents the item to the panel itself so it leaves the scroll container but
                // stays alive for reuse.
                shopItem.RectTransform.SetParent(transform);
                shopItem.gameObject.SetActive(false);
                shopItem.OnOpen -= OnShopItemOpened;
                shopItem.OnClose -= OnShopItemClosed;
                shopItem.ClearOnBuy();
                _queue.Enqueue(shopItem);
            }
            // Setting this to null makes a second ClearItems call a no-op, so items are never
            // enqueued twice.
            _shopItems = null;
        }

        private void OnShopItemOpened(ShopItem shopItem)
        {
            // Only one scroll coroutine runs at a time; a new expansion cancels the previous
            // scroll.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            _coroutine = StartCoroutine(UpdatePosition(shopItem));
        }

        private void OnShopItemClosed(ShopItem shopItem)
        {
            if (_coroutine == null)
                return;
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        public override void OnOpened()
        {
            base.OnOpened();
            if (_shopItems != null && _shopItems.Length > 0)
            {
                // Maps the index onto normalized scroll, where 1 is the top. With 5 items and
                // index 2: 1 - 2/4 = 0.5. With index -1: 1 - 0 = 1. A single item gives a divisor
                // of max(0,1) = 1, which avoids dividing by zero.
                _scrollRect.DOVerticalNormalizedPos(
                    1 - (float) Mathf.Max(_chestIndexToExpandWhenOpen, 0) / Mathf.Max(_shopItems.Length - 1, 1), 0.5f).SetEase(Ease.OutExpo);
            }
        }

        private IEnumerator UpdatePosition(ShopItem shopItem)
        {
            // Waits until the end of the frame so the expanded item's new layout is in place
            // before positions are read.
            yield return new WaitForEndOfFrame();
            if (shopItem == _shopItems[0]) //first item
            {
                // The first item only needs the list at the top: position moves toward 1 at _speed
                // units per second and stops at 1 or after _maxTime seconds.
                for (float time = 0f; _scrollRect.verticalNormalizedPosition < 1 && time < _maxTime; time += Time.deltaTime)
                {
                    _scrollRect.verticalNormalizedPosition = Mathf.MoveTowards(_scrollRect.verticalNormalizedPosition, 1, _speed * Time.deltaTime);
                    yield return 0;
                }
            }
            else
            {
                var distance = _targetRect.position.y - shopItem.AnchorRectTransform.position.y;

                float time = 0f;

                while (Math.Abs(distance) > 0.001f && time < _maxTime)
                {
                    time += Time.deltaTime;

                    // Velocity is proportional to the remaining gap. For example, a gap of 200
                    // with _speed 5 gives 1000. The gap is re-measured each frame until it falls
                    // within 0.001 or _maxTime elapses.
                    _scrollRect.velocity = new Vector2(0f, distance * _speed);
                    distance = _targetRect.position.y - shopItem.AnchorRectTransform.position.y;
                    yield return 0;
                }
            }
            _coroutine = null;
        }
    }
}
