using System;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class InteractionObjectSettings
    {
        public FarmData[] Farms;
        public MarketPlaceData[] MarketPlaces;
        public EpisodeBlockerData[] EpisodeBlockers;
        public DecorationObjectData[] DecorationObjects;
        public ObeliskObjectData[] ObeliskObjects;
        public LevelBlockerData[] LevelBlockerObjects;
        public AdvChestData AdvChest;
        public DailyChestData DailyChest;
    }
}
