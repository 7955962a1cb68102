/*
 * Serializable container for a chest reward level's array of price items.
 */
using System;
using UnityEngine;
#pragma warning disable 618


namespace Welvalin.Shared.Scripts.Settings
{
    [Serializable]
    public class ChestRewardLevel
    {
        public PriceItem[] Reward;
    }
}
#pragma warning restore 618
