/*
 * Plain data for one successful purchase: the pack item, transaction id, price, product id and
 * currency ISO code.
 */
namespace Welvalin.Managers
{
    public class SuccessPurchaseData
    {
         public Purchasing.PackItemData PackItemData;
        public string TransactionId;
        public float Price;
        public string ProductId;
        public string InAppCurrencyIsoCode;
    }
}
