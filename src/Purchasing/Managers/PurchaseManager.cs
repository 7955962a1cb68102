using System;
using System.IO;
using System.Linq;
using Welvalin.App.Server.Managers;
using Welvalin.Managers;
using Welvalin.Purchasing.Validators;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Welvalin.Purchasing.Managers
{
    public class PurchaseManager : IStoreListener
    {
        private const string ShopPath = "Data/Settings/Shop";

        private readonly ConfigurationBuilder _builder;

        public event Action<SuccessPurchaseData> OnPurchaseCompleted;
        public event Action OnPurchaseError;

        public PackItemData[] PackItems { get; private set; }

        public IStoreController StoreController { get; private set; }

        public PurchaseManager()
        {
            PackItems = LoadPackItems();

            _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var pack in PackItems)
            {
                _builder.AddProduct(pack.AppleProductId, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, _builder);
        }

        public bool IsPurchasingInitialized()
        {
            return StoreController != null;
        }

        public void BuyPack(PackItemData pack)
        {
            if (!IsPurchasingInitialized())
            {
                OnPurchaseError?.Invoke();
                return;
            }

            StoreController.InitiatePurchase(pack.AppleProductId);
        }

        public PackItemData GetAppropriatePack(PriceItem[] price, bool selectContent = true)
        {
            var lacking = price
                .Select(x => new PriceItem {Resource = x.Resource, Count = x.Count - Game.Player.GetResources(x.Resource)})
                .Where(x => x.Count > 0)
                .ToArray();

            foreach (var pack in PackItems.OrderBy(x => x.Price))
            {
                var variations = selectContent ? Enumerable.Range(0, pack.VariationsCount) : new[] {pack.SelectedIndex};
                foreach (var index in variations)
                {
                    var items = (pack.GetContentByVariationIndex(index) ?? new PackContentItem[0]).OfType<ResourceContentItem>().ToArray();
                    if (lacking.All(x => items.Where(i => i.ResourceType == x.Resource).Sum(i => i.Count) >= x.Count))
                    {
                        pack.SelectedIndex = index;
                        return pack;
                    }
                }
            }

            return PackItems.OrderBy(x => x.Price).LastOrDefault();
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            StoreController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("[Purchasing]: initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var product = args.purchasedProduct;
            var pack = PackItems.FirstOrDefault(x => x.AppleProductId == product.definition.id);
            if (pack == null)
            {
                OnPurchaseError?.Invoke();
                return PurchaseProcessingResult.Complete;
            }

            if (!CreateValidator().Validate(args, _builder, request => RequestsManager.Instance.ValidateReceipt(request.ToJson(),
                    () => CompletePurchase(product, pack), data => OnPurchaseError?.Invoke())))
            {
                OnPurchaseError?.Invoke();
                return PurchaseProcessingResult.Complete;
            }

            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("[Purchasing]: " + product.definition.id + " failed: " + failureReason);
            OnPurchaseError?.Invoke();
        }

        private void CompletePurchase(Product product, PackItemData pack)
        {
            StoreController.ConfirmPendingPurchase(product);
            OnPurchaseCompleted?.Invoke(new SuccessPurchaseData
            {
                PackItemData = pack,
                TransactionId = product.transactionID,
                Price = (float) product.metadata.localizedPrice,
                ProductId = product.definition.id,
                InAppCurrencyIsoCode = product.metadata.isoCurrencyCode
            });
        }

        private static IPurchaseValidator CreateValidator()
        {
#if UNITY_IOS
            return new IosPurchaseValidator();
#else
            return new GooglePlayPurchaseValidator();
#endif
        }

        private static PackItemData[] LoadPackItems()
        {
            var path = SettingsFileManager.GetSettingsDataPath(ShopPath);
            string text;
            if (File.Exists(path))
            {
                text = File.ReadAllText(path);
            }
            else
            {
                var asset = Resources.Load(ShopPath, typeof(TextAsset)) as TextAsset;
                if (asset == null)
                {
                    return new PackItemData[0];
                }

                text = asset.text;
            }

            var json = new JSONObject(text);
            return json.IsArray ? json.list.Select(x => new PackItemData(x)).ToArray() : new PackItemData[0];
        }
    }
}
