using System;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class MarketPlaceExchangePosition
    {
        public string Name;
        public PriceItem From;
        public PriceItem To;
        public int Time;
        public bool Revolving;
    }
}
