using System;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class DailyChestData
    {
        public int OpenerHouseId;
        public int MinsToOpenNextChest;
        public ChestRewardLevel[] RewardSteps;
        public LevelToGameCount[] LevelToGameCount;
    }

    [Serializable]
    public class LevelToGameCount
    {
        public int Level;
        public int Count;
    }
}
