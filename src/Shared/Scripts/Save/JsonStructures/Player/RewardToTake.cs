/*
 * Pending rewards keyed by level id; each Reward pairs a resource type with an amount and defaults
 * to type None with value zero.
 */
using System;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Player
{
    #pragma warning disable 618
    [Serializable]
    public class RewardToTake
    {
        public int LevelId;
        public Reward[] Rewards;
    }

    [Serializable]
    public class Reward
    {
        public ResourceType ResourceType;
        public int Value;

        public Reward()
        {
            ResourceType = ResourceType.None;
            Value = 0;
        }
    }
    #pragma warning restore 618
}
