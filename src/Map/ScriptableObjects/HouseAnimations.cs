using System;
using Welvalin.Map.Houses.Enums;
using UnityEngine;

namespace Welvalin.Map.ScriptableObjects
{
    [Serializable]
    public class HouseAnimations
    {
        public HouseAnimationType HouseAnimationType;
        public Transform Prefab;
    }
}
