using System;
using Welvalin.Map.Houses.Enums;
using UnityEngine;

namespace Welvalin.Map.ScriptableObjects
{
    [Serializable]
    public class BrickLevelPrefab
    {
        public HouseStatus Status;
        public Transform Prefab;
    }
}
