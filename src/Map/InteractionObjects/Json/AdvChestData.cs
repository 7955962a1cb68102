using System;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class AdvChestData
    {
        public int MinsToOpenNextChest;
        public int MilestoneLevelId;
        public PriceItem[] RewardBeforMilestone;
        public PriceItem[] RewardAfterMilestone;
    }
}
