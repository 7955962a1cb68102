/*
 * Displays one shop pack as a collapsible card: a small view with chest and price, and an expanded
 * view listing its contents, chosen by an expand flag that UpdateView turns into sprites, active
 * objects, layout size and texts. Init binds a pack, collapses the card and then gates the buy
 * button on a store price and an internet check. Expand, collapse and buy clicks are passed to
 * listeners through OnOpen, OnClose and OnBuy, with the expand events fired after the new size is
 * set so listeners can read Height.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    using App.Advertising;
    using App.Advertising.Interfaces;
    using App.Server.Managers;
    using FMODUnity;
    using I2.Loc;
    using Purchasing;
    using Shared.Library;
    using Shared.Scripts.Managers;
    using Shared.Utils;

    [RequireComponent(typeof(LayoutElement))]
    public class ShopItem : MonoBehaviour
    {
        [SerializeField] private Image _smallChestImage;
        [SerializeField] private Image _bigChestImage;

        [SerializeField] private GameObject _smallView;
        [SerializeField] private GameObject _largeView;

        [SerializeField] private TextMeshProUGUI _name1;
        [SerializeField] private TextMeshProUGUI _name2;
        [SerializeField] private TextMeshProUGUI _price1;
        [SerializeField] private TextMeshProUGUI _price2;
        [SerializeField] private TextMeshProUGUI _noInternetText;
        [SerializeField] private TextMeshProUGUI _buyText;

        [SerializeField] private Button _buyButton;
        [SerializeField] private ShopItemContent[] _spellContentItems;

        /// <summary>
        /// Preferred layout sizes: the small size for the collapsed card and three expanded sizes
        /// picked by how many items the pack holds.
        /// </summary>
        [SerializeField] private Vector2 _smallSize;
        [SerializeField] private Vector2 _largeSize1;
        [SerializeField] private Vector2 _largeSize2;
        [SerializeField] private Vector2 _largeSize3;
        [SerializeField] private RectTransform _anchorRectTransform;
        [SerializeField] private GameObject _removeAdvIndicator;
        /// <summary>
        /// Extra height added to an expanded card when the remove-ads indicator is shown.
        /// </summary>
        [SerializeField] private float _removeAdvIndicatorAdditionalSpace = 60f;

        private LayoutElement _layoutElement;
        private RectTransform _rectTransform;
        /// <summary>
        /// Store price text from the last UpdateView; empty means no price could be read.
        /// </summary>
        private string _price;
        private PackItemData _packItem;
        private bool _isExpand;

        public QAction<ShopItem> OnOpen = new QAction<ShopItem>();
        public QAction<ShopItem> OnClose = new QAction<ShopItem>();
        public QAction<PackItemData> OnBuy = new QAction<PackItemData>();


        public RectTransform RectTransform => _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());

        public RectTransform AnchorRectTransform => _anchorRectTransform;

        public LayoutElement LayoutElement => _layoutElement ?? (_layoutElement = GetComponent<LayoutElement>());

        /// <summary>
        /// Card height matching the preferred height set by UpdateView, including any indicator
        /// space.
        /// </summary>
        public float Height { get; set; }

        public void Init(PackItemData packItem)
        {
            _packItem = packItem;

            // A reused card always starts collapsed with its rotation reset.
            _isExpand = false;
            RectTransform.localEulerAngles = Vector3.zero;

            // UpdateView must run first because it computes _price, which decides the branch
            // below.
            UpdateView();

            if (_noInternetText != null)
            {
                // Without a store price the card goes straight to the no-internet state with
                // buying disabled.
                if (string.IsNullOrEmpty(_price))
                {
                    OnInternetCheckFailed();
                }
                else
                {
                    // While the check runs, a wait text replaces the buy text and price; the
                    // button is made interactable only if the check succeeds.
                    _noInternetText.gameObject.SetActive(true);
                    _buyText.gameObject.SetActive(false);
                    _price1.gameObject.SetActive(false);
                    _noInternetText.text = ScriptLocalization.Main.modal_adv_button_wait;
                    RequestsManager.Instance.CheckInternetAccessAndDo(OnInternetCheckSuccess, OnInternetCheckFailed);
                }
            }
        }

        private void OnInternetCheckSuccess()
        {
            _noInternetText.gameObject.SetActive(false);
            _buyText.gameObject.SetActive(true);
            _price1.gameObject.SetActive(true);
            _buyButton.interactable = true;
        }

        private void OnInternetCheckFailed()
        {
            _noInternetText.gameObject.SetActive(true);
            _noInternetText.text = ScriptLocalization.Main.modal_adv_button_no_internet;
            _buyButton.interactable = false;
            _buyText.gameObject.SetActive(false);
            _price1.gameObject.SetActive(false);
        }

        public void ClearOnBuy()
        {
            // Replaces the action, dropping every subscriber at once rather than removing them one
            // by one.
            OnBuy = new QAction<PackItemData>();
        }

        public void OnExpand()
        {
            RuntimeManager.PlayOneShot("event:/UI/button_press");
            _isExpand = true;
            UpdateView();
            // Fired after UpdateView so listeners see the expanded size in Height.
            OnOpen.Invoke(this);
        }

        public void OnColaps()
        {
            RuntimeManager.PlayOneShot("event:/UI/button_press");
            _isExpand = false;
            UpdateView();
            OnClose.Invoke(this);
        }

        public void OnBuyButtonClick()
        {
            RuntimeManager.PlayOneShot("event:/UI/buy");
            OnBuy.Invoke(_packItem);
        }

        private void UpdateView()
        {
            _smallChestImage.sprite = SpriteManager.Instance.LoadSprite(_packItem.ChestType, true);
            if (_bigChestImage != null)
            {
                _bigChestImage.sprite = SpriteManager.Instance.LoadSprite(_packItem.ChestType, false);
            }

            _smallView.SetActive(!_isExpand);
            if (_largeView != null)
            {
                _largeView.SetActive(_isExpand);
            }

            if (_isExpand)
            {
                // The indicator needs every interstitial type enabled; one disabled type hides it.
                bool isInterstitialEnabled = true;

                foreach (var interstitialType in EnumUtils.GetValues<InterstitialType>())
                {
                    if (!Shared.Scripts.Game.AdvertisingManager.IsInterstitialEnabled(interstitialType))
                    {
                        isInterstitialEnabled = false;
                        break;
                    }
                }

                bool showIndicator = false;
                // Shown only on the PolySdk platform, when the indicator object exists and the
                // player has not paid.
                if (Shared.Scripts.Game.Config.AdvPlatformType == AdvertisingPlatformType.PolySdk)
                {
                    showIndicator = isInterstitialEnabled && _removeAdvIndicator != null &&
                                    !Shared.Scripts.Game.Player.IsPaying;
                }

                if (_removeAdvIndicator != null)
                {
                    _removeAdvIndicator.SetActive(showIndicator);
                }

                // Content slots are filled in order from the pack items; spare slots are hidden
                // and items beyond the slot count are not shown.
                for (int i = 0; i < _spellContentItems.Length; i++)
                {
                    if (_packItem.Items.Length > i)
                    {
                        _spellContentItems[i].gameObject.SetActive(true);
                        _spellContentItems[i].Init(_packItem.Items[i]);
                    }
                    else
                    {
                        _spellContentItems[i].gameObject.SetActive(false);
                    }
                }

                // Size by item count: zero or one item uses _largeSize1, two or three _largeSize2,
                // four or more _largeSize3.
                if (_packItem.Items.Length <= 1)
                {
                    LayoutElement.preferredWidth = _largeSize1.x;
                    LayoutElement.preferredHeight = _largeSize1.y;
                    Height = _largeSize1.y;
                }
                else if (_packItem.Items.Length <= 3)
                {
                    LayoutElement.preferredWidth = _largeSize2.x;
                    LayoutElement.preferredHeight = _largeSize2.y;
                    Height = _largeSize2.y;
                }
                else if (_packItem.Items.Length > 3)
                {
                    LayoutElement.preferredWidth = _largeSize3.x;
                    LayoutElement.preferredHeight = _largeSize3.y;
                    Height = _largeSize3.y;
                }

                // For example a three-item pack with _largeSize2.y of 400 and the default 60 of
                // extra space ends at 460 for both Height and preferred height.
                if (showIndicator)
                {
                    Height += _removeAdvIndicatorAdditionalSpace;
                    LayoutElement.preferredHeight += _removeAdvIndicatorAdditionalSpace;
                }
            }
            else
            {
                LayoutElement.preferredWidth = _smallSize.x;
                LayoutElement.preferredHeight = _smallSize.y;
                Height = _smallSize.y;
            }

            if (_name2 != null)
            {
                _name2.text = ScriptLocalization.Get(_packItem.Name);
            }

            _name1.text = ScriptLocalization.Get(_packItem.Name);

            // Refreshed on every view update, so a store price arriving later is picked up on the
            // next expand, collapse or Init.
            _price = GetPrice();

            _price1.text = _price;
            if (_price2 != null)
            {
                _price2.text = _price;
            }
        }

        /// <summary>
        /// Looks up the store product by the pack's AppleProductId and formats its localized price
        /// rounded to two decimals followed by the ISO currency code, such as 4.99 and USD giving
        /// "4.99 USD"; a missing store controller, product list, product or metadata yields an
        /// empty string.
        /// </summary>
        private string GetPrice()
        {
            if (Shared.Scripts.Game.PurchaseManager.StoreController == null)
            {
                return string.Empty;
            }

            if (Shared.Scripts.Game.PurchaseManager.StoreController.products == null)
            {
                return string.Empty;
            }

            var product = Shared.Scripts.Game.PurchaseManager.StoreController.products.WithID(_packItem.AppleProductId);

            if (product != null)
            {
                if (product.metadata == null)
                {
                    return string.Empty;
                }

                return Math.Round(product.metadata.localizedPrice, 2) + " " + product.metadata.isoCurrencyCode;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
