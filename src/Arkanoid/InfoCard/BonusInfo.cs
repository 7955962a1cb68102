/*
 * Info card data for bonus mode; its name is always "Bonus".
 */
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    [System.Serializable]
    public class BonusInfo : Welvalin.ArkanoidLevel.InfoCard.BaseInfo
    {
        public override string GetName()
        {
            return "Bonus";
        }
    }
}
