using System;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class RepairPrice
    {
        public PriceItem[] Resources;
        public RepairConsumable Consumable;
    }
}
