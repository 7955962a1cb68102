/*
 * Spawns a decoration for a given type from an inspector table of type-to-prefab pairs.
 */
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

using System;
using System.Linq;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    public class DecorationManager : MonoBehaviour
    {
        [Serializable]
        private class DecorationPrefab
        {
            public DecorationType DecorationType;
            public GameObject GameObject;
        }

        [SerializeField] private DecorationPrefab[] _prefabs;

        public void Init(DecorationType type)
        {
            // The first pair with the type wins; an unmapped type spawns nothing. The clone is
            // created at the scene root, at the prefab's own position.
            var decorationPrefab = _prefabs.FirstOrDefault(d => d.DecorationType == type);

            if (decorationPrefab != null)
            {
                Instantiate(decorationPrefab.GameObject);
            }
        }
    }
}
