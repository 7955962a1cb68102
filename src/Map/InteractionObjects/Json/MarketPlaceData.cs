using System;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class MarketPlaceData : InteractionObjectBaseData
    {
        public MarketPlaceLevelData[] Levels;
    }

    [Serializable]
    public class MarketPlaceLevelData
    {
        public PriceItem[] UpgradePrice;
        public MarketPlaceExchangePosition[] Positions;
    }
}
