using System.Collections;
using Welvalin.App.Server.Teldevel.Abstracts;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class ValidatePurchaseRequest : RequestWithIterator
    {
        private bool _initialized;

        private const int FraudPaymentCode = 10;
        private const int ValidPaymentCode = 20;

        private JSONObject _purchaseData;
        private System.Action _onValidCallback;
        private System.Action<JSONObject> _onDidntResponseCallback;

        public void Init(JSONObject purchaseData, System.Action onValidCallback, System.Action<JSONObject> onDidntResponseCallback)
        {
            _initialized = true;
            _purchaseData = purchaseData;
            _onValidCallback = onValidCallback;
            _onDidntResponseCallback = onDidntResponseCallback;
        }

        protected override string Action => "upload";

        protected override IEnumerator Run()
        {
            if (!_initialized)
            {
                Result = Enums.AppReponseStatus.StatusError;
                yield break;
            }

            ActionValues.Clear();
            ActionValues.Add("u_payment");

            var body = new JSONObject(JSONObject.Type.OBJECT);
            body.AddField("data", _purchaseData);

            RawBodyData = body.ToString();
            Method = BestHTTP.HTTPMethods.Post;

            yield return ProcessRequest();

            if (Result != Enums.AppReponseStatus.StatusOk)
            {
                _onDidntResponseCallback.Invoke(_purchaseData);
                yield break;
            }

            var responseData = new JSONObject(Request.Response.DataAsText);

            if (responseData["data"] == null || responseData["data"]["status_fraud"] == null)
            {
                Debug.Log("No field data or status_fraud in response.");
                yield break;
            }

            if (responseData["data"]["status_fraud"].i == ValidPaymentCode)
            {
                _onValidCallback.Invoke();
            }
        }
    }
}
