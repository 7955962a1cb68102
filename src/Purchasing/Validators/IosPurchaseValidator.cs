/*
 * Checks the Apple app receipt on the device with AppleValidator. It then reports the first in-app
 * purchase it contains as a ValidatePurchaseRequestStructure through onSuccess. The whole base64
 * app receipt is read from IAppleConfiguration and decoded, validated, and passed to the server
 * structure as the original base64 text.
 */
using System;
using System.Globalization;
using Welvalin.App.Server.Teldevel.Structures;
using Welvalin.Shared.Scripts;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace Welvalin.Purchasing.Validators
{
  // ReSharper disable once ClassNeverInstantiated.Global
  public class IosPurchaseValidator : IPurchaseValidator
  {
    /// <summary>
    /// The receipt comes from the store configuration, not from args. args only supplies the price
    /// and currency metadata.
    /// </summary>
    public bool Validate(PurchaseEventArgs args, ConfigurationBuilder configurationBuilder,
      Action<ValidatePurchaseRequestStructure> onSuccess)
    {
      var appleConfig = configurationBuilder.Configure<IAppleConfiguration>();
      // Decoding happens before the try block, so only IAPSecurityException is turned into a false
      // result here.
      var receiptData = Convert.FromBase64String(appleConfig.appReceipt);

      try
      {
        var validator = new AppleValidator(AppleTangle.Data());
        // On Google Play, result has a single product ID. On Apple stores, receipts contain multiple products.
        var result = validator.Validate(receiptData);
        // Only the first in-app receipt is reported. An empty list falls through to return false.
        foreach (var productReceipt in result.inAppPurchaseReceipts)
        {
          onSuccess(GenerateTeldevelRequestStructure(productReceipt, appleConfig, args));
          return true;
        }
      }
      catch (IAPSecurityException)
      {
        Debug.Log("Invalid receipt, not unlocking content");
      }

      return false;
    }

    private ValidatePurchaseRequestStructure GenerateTeldevelRequestStructure(
      IPurchaseReceipt productReceipt, IStoreConfiguration storeConfiguration, PurchaseEventArgs args)
    {
      // Validate passes the IAppleConfiguration it obtained, so this cast holds for calls from
      // this class.
      var appleConfig = (IAppleConfiguration) storeConfiguration;

      // Receipt is the full base64 app receipt string, while BundleId and TransactionId come from
      // the chosen in-app receipt.
      return new ValidatePurchaseRequestStructure
      {
        BundleId = productReceipt.productID,
        ClientTime = Game.CurrentUnixTimestamp(),
        Environment = Game.Config.ValidatePurchaseEnvironment,
        PayCurrency = args.purchasedProduct.metadata.isoCurrencyCode,
        PriceReal = args.purchasedProduct.metadata.localizedPrice
          .ToString(CultureInfo.CurrentCulture),
        Receipt = appleConfig.appReceipt,
        TransactionId = productReceipt.transactionID,
        StatMetrics = new System.Collections.Generic.Dictionary<string, int>
        {
          {"Coin", Game.Player.Coin},
          {"Crystal", Game.Player.Crystal},
          {"Elixir", Game.Player.Elixir},
          {"Wood", Game.Player.Wood}
        }
      };
    }
  }
}
