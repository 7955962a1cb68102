/*
 * Holds a protective wall's category and exposes its direct children as the wall's sections;
 * LoadScene calls Populate only after the sections have been parented.
 */
using System;
using Welvalin.Bricks;
using Welvalin.Shared.Scripts.Save.Base;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    [Serializable]
    public class WallConfig : BaseSaveableObject
    {
        public ProtectiveWallCategory ProtectiveWallCategory;

        public GameObject[] Sections
        {
            get
            {
                // Builds a new array on every read, in child order, so store the result rather
                // than reading it inside loops.
                var children = new GameObject[transform.childCount];

                for (var i = 0; i < transform.childCount; i++)
                    children[i] = transform.GetChild(i).gameObject;

                return children;
            }
        }

        public void Populate(WallData data)
        {
            ProtectiveWallCategory = ProtectiveWall.StringToCategory(data.Category);
        }
    }
}
