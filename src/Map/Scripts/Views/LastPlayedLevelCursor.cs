/*
 * Holds level numbers paired with Transforms set in the inspector, and returns the Transform for a
 * given level.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Welvalin.Map.Scripts.Views
{
    public class LastPlayedLevelCursor : MonoBehaviour
    {
        #region Editor Fields

        [SerializeField]
        LastPlayedLevelCursorContainer[] _containers;

        #endregion

        #region Public Methods

        /// <summary>
        /// First throws when no entry has the level; with duplicates the earliest entry wins.
        /// </summary>
        public Transform GetContainerByLevel(int level)
        {
            return _containers.First(x => x.Level == level).Container;
        }

        #endregion

        [Serializable]
        struct LastPlayedLevelCursorContainer
        {
            public int Level;
            public Transform Container;
        }
    }
}
