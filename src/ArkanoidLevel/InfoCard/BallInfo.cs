/*
 * Info card data tied to a ball category; GetName joins "Ball_" with the category, so Fire gives
 * "Ball_Fire".
 */
using Welvalin.Balls.Enums;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [System.Serializable]
    public class BallInfo : BaseInfo
    {
        [SerializeField]
        BallCategory _ballCategory;

        public BallCategory BallCategory => _ballCategory;

        public override string GetName()
        {
            return "Ball_" + _ballCategory;
        }
    }
}
