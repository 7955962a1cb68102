using System;
using Welvalin.Balls.Enums;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class ObeliskObjectData : InteractionObjectBaseData
    {
        public ObeliskBuyData[] BuyData;
        public BallCategory BallCategory;
        public int AdRewardCount;
    }

    [Serializable]
    public class ObeliskBuyData
    {
        public PriceItem[] BuyPrice;
        public int BuyCount;
    }
}
