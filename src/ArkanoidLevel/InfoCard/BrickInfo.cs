/*
 * Info card data tied to a brick name; GetName returns "Brick_" followed by that enum value's
 * name.
 */
using Welvalin.Bricks.Enums;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [System.Serializable]
    public class BrickInfo : BaseInfo
    {
        [SerializeField]
        BrickName _brickName;

        public BrickName BrickName => _brickName;

        public override string GetName()
        {
            return "Brick_" + _brickName;
        }
    }
}
