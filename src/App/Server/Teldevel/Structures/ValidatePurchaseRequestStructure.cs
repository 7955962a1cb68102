using System.Collections.Generic;

namespace Welvalin.App.Server.Teldevel.Structures
{
    public class ValidatePurchaseRequestStructure
    {
        public Dictionary<string, int> StatMetrics = new Dictionary<string, int>();

        public int ClientTime;
        public string PriceReal;
        public Enums.ValidatePurchaseEnvironment Environment;
        public string PayCurrency;
        public string BundleId;
        public string Receipt;
        public JSONObject ReceiptJsonObject;
        public string TransactionId;
        public string ExtraInfo;

        public JSONObject ToJson()
        {
            var data = new JSONObject(JSONObject.Type.OBJECT);

            var statMetrics = new JSONObject(JSONObject.Type.OBJECT);
            foreach (var item in StatMetrics)
            {
                statMetrics.AddField(item.Key, item.Value);
            }

            data.AddField("stat_metrics", statMetrics);

            data.AddField("t_cl_act", ClientTime);
            data.AddField("price_real", PriceReal);
            data.AddField("environment", (int) Environment);
            data.AddField("pay_currency", PayCurrency);
            data.AddField("name_bundle", BundleId);
            
            if (ReceiptJsonObject != null)
            {
                data.AddField("ext_receipt", ReceiptJsonObject);
            }
            else
            {
                data.AddField("ext_receipt", Receipt);
            }

            data.AddField("ext_transact", TransactionId);
            
            if (!string.IsNullOrEmpty(ExtraInfo))
            {
                data.AddField("extra_info", ExtraInfo);
            }

            return data;
        }
    }
}
