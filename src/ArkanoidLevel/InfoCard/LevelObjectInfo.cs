/*
 * Info-card data tied to a scene tag. Its name joins a prefix with the tag, so the tag "Portal"
 * gives "LevelObject_Portal".
 */
using System;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard {
    
    [Serializable]
    public class LevelObjectInfo : BaseInfo
    {
        [SerializeField] private string _levelObjectTag;
        
        public string LevelObjectTag => _levelObjectTag;
        
        public override string GetName()
        {
            return "LevelObject_" + _levelObjectTag;
        }
    }
}
