using System;
using UnityEngine;

namespace Welvalin.Map.ScriptableObjects
{
    [Serializable]
    public class HouseLevelPrefab
    {
        public int Level;
        public Transform Prefab;
    }
}
