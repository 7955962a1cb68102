/*
 * Checks a Google Play purchase receipt on the device with Unity IAP's CrossPlatformValidator.
 * When the check passes, it builds a ValidatePurchaseRequestStructure and hands it to the caller's
 * onSuccess callback. Validate returns true only when the first validated receipt is a
 * GooglePlayReceipt in the Purchased state. GenerateTeldevelRequestStructure unpacks the nested
 * receipt JSON and rebuilds it with the token, package name, state, time and product id. It also
 * adds price, currency, signature and the player's current resource counts.
 */
using System;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Welvalin.App.Server.Teldevel.Structures;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Purchasing.Validators
{
  // ReSharper disable once ClassNeverInstantiated.Global
  public class GooglePlayPurchaseValidator : IPurchaseValidator
  {
    /// <summary>
    /// Returns false, without calling onSuccess, when the receipt fails validation
    /// (IAPSecurityException), when the validator yields no receipts, or when the first receipt is
    /// not a purchased Google receipt.
    /// </summary>
    public bool Validate(UnityEngine.Purchasing.PurchaseEventArgs args,
      UnityEngine.Purchasing.ConfigurationBuilder configurationBuilder, Action<ValidatePurchaseRequestStructure> onSuccess)
    {
      try
      {
        // Prepare the validator with the secrets we prepared in the Editor obfuscation window.
        var validator =
          new UnityEngine.Purchasing.Security.CrossPlatformValidator(
            UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
            UnityEngine.Purchasing.Security.AppleTangle.Data(), Game.Config.AndroidPackageName);
        // On Google Play, result has a single product ID. On Apple stores, receipts contain multiple products.
        var result = validator.Validate(args.purchasedProduct.receipt);
        // Only the first receipt is examined, because every path through the loop body returns.
        foreach (var productReceipt in result)
        {
          var googleReceipt = productReceipt as UnityEngine.Purchasing.Security.GooglePlayReceipt;
          // A receipt from another store, or one whose state is not Purchased, is rejected and
          // onSuccess is not called.
          if (googleReceipt == null ||
              googleReceipt.purchaseState != UnityEngine.Purchasing.Security.GooglePurchaseState.Purchased)
            return false;

          onSuccess(GenerateTeldevelRequestStructure(productReceipt, args));
          return true;
        }
      }
      catch (UnityEngine.Purchasing.Security.IAPSecurityException)
      {
        Debug.Log("Invalid receipt, not unlocking content");
      }

      // Reached when the result is empty or when validation threw.
      return false;
    }

    private ValidatePurchaseRequestStructure
      GenerateTeldevelRequestStructure(UnityEngine.Purchasing.Security.IPurchaseReceipt productReceipt,
        UnityEngine.Purchasing.PurchaseEventArgs args)
    {
      // This cast relies on Validate having already checked that the receipt is a
      // GooglePlayReceipt.
      var googleReceipt = (UnityEngine.Purchasing.Security.GooglePlayReceipt) productReceipt;
      // The unified receipt string is JSON. Its "Payload" field is an escaped JSON string that
      // holds "json" and "signature", and "json" is escaped once more, so each level is unescaped
      // before it is parsed.
      var receipt = new JSONObject(args.purchasedProduct.receipt);
      var payload = new JSONObject(Regex.Unescape(receipt["Payload"].str));
      var json = new JSONObject(Regex.Unescape(payload["json"].str));

      var receiptJsonObject = new JSONObject(JSONObject.Type.OBJECT);
      receiptJsonObject.AddField("receipt",
        JSONObject.Create(UnityEngine.Purchasing.MiniJSON.Json.Serialize(json)));
      receiptJsonObject.AddField("purchaseToken", googleReceipt.purchaseToken);
      receiptJsonObject.AddField("packageName", Game.Config.AndroidPackageName);
      receiptJsonObject.AddField("purchaseState", (int) googleReceipt.purchaseState);
      // The purchase date goes through the TotalSeconds() extension on DateTime, so the server
      // receives a number rather than a date string.
      receiptJsonObject.AddField("purchaseTime", googleReceipt.purchaseDate.TotalSeconds());
      receiptJsonObject.AddField("productId", googleReceipt.productID);

      // ReceiptJsonObject holds the receipt object serialized to text and then serialized again,
      // so it carries a JSON string value. TransactionId falls back to the receipt's
      // "TransactionID" field when the parsed receipt has none.
      return new ValidatePurchaseRequestStructure
      {
        BundleId = productReceipt.productID,
        ClientTime = Game.CurrentUnixTimestamp(),
        Environment = Game.Config.ValidatePurchaseEnvironment,
        PayCurrency = args.purchasedProduct.metadata.isoCurrencyCode,
        PriceReal = args.purchasedProduct.metadata.localizedPrice
          .ToString(System.Globalization.CultureInfo.CurrentCulture),
        ReceiptJsonObject = JSONObject.Create(UnityEngine.Purchasing.MiniJSON.Json.Serialize(receiptJsonObject.ToString())),
        ExtraInfo = payload["signature"].str,
        TransactionId = productReceipt.transactionID ?? receipt["TransactionID"].str,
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
