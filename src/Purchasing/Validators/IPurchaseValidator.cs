using System;
using Welvalin.App.Server.Teldevel.Structures;
using UnityEngine.Purchasing;

namespace Welvalin.Purchasing.Validators
{
    public interface IPurchaseValidator
    {
        bool Validate(PurchaseEventArgs args, ConfigurationBuilder configurationBuilder,
            Action<ValidatePurchaseRequestStructure> onSuccess);
    }
}
