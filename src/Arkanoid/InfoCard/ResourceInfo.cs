/*
 * Info-card data for resources, named by the fixed string "Resource" rather than by a field.
 */
using System;
using Welvalin.ArkanoidLevel.InfoCard;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    [Serializable]
    public class ResourceInfo : BaseInfo
    {
        public override string GetName()
        {
            return "Resource";
        }
    }
}
