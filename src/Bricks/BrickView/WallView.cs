/*
 * Gives a wall piece the material for its protective-wall category. At Start it uses the category
 * from the parent WallConfig unless that category is None. ProtectiveWallController also calls
 * ChangeMaterial while the scene is edited. DisableColliders switches off the BoxColliders on the
 * parent WallSection's object.
 */
using Welvalin.Shared.Scripts.Save.Configs;
using UnityEngine;

namespace Welvalin.Bricks.BrickView
{
    public class WallView : MonoBehaviour
    {
        private Renderer _renderer;

        private Renderer Renderer
        {
            get
            {
                return _renderer ?? (_renderer = GetComponent<Renderer>());
            }
        }

        private WallConfig _wallConfig;

        private WallConfig WallConfig
        {
            get
            {
                return _wallConfig ?? (_wallConfig = GetComponentInParent<WallConfig>());
            }
        }

        private WallSection _wallSection;

        private WallSection WallSection
        {
            get
            {
                return _wallSection ?? (_wallSection = GetComponentInParent<WallSection>());
            }
        }

        private void Start()
        {
            if (WallConfig.ProtectiveWallCategory != ProtectiveWallCategory.None)
            {
                ChangeMaterial(WallConfig.ProtectiveWallCategory);
            }
        }

        public void ChangeMaterial(ProtectiveWallCategory category)
        {
            // The path combines CategoryToString's result with this GameObject's name. For
            // example, a result X on a piece named 1 gives Level/Walls/Materials/Wall_X(part1)_v1.
            var path = "Level/Walls/Materials/Wall_" + ProtectiveWall.CategoryToString(category) + "(part" +
                            gameObject.name + ")_v1";
            var tmpMaterial = Resources.Load(path, typeof(Material)) as Material;

            // Every material slot gets the same loaded material. If nothing exists at the path,
            // Resources.Load returns null and every slot is set to null.
            var materials = new Material[Renderer.sharedMaterials.Length];
            for (var i = 0; i < Renderer.sharedMaterials.Length; i++)
            {
                materials[i] = tmpMaterial;
            }
            Renderer.materials = materials;
        }

        public void DisableColliders()
        {
            // Only colliders on the WallSection's own object are affected, not those on its
            // children.
            var cols = WallSection.GetComponents<BoxCollider>();
            foreach (var col in cols)
            {
                col.enabled = false;
            }
        }
    }
}
