/*
 * Sets a renderer's material from a BrickColorName. Unlit assigns the unlit material as it is. Any
 * other name uses one copy of the colored material, created on first use and then reused, with its
 * _Color set from the brick color settings.
 */
using Welvalin.UI.Arkanoid.Bricks;
using Welvalin.Bricks.Enums;
using UnityEngine;

namespace Welvalin.Bricks
{
    public class ColoredSkin : MonoBehaviour
    {
        [SerializeField]
        private Material _unlitMaterial;

        [SerializeField]
        private Material _coloredMaterial;

        [SerializeField]
        private BrickColorSettings _brickColorSettings;

        private Renderer _renderer;

        private Material _material;

        private Renderer Renderer
        {
            get
            {
                return _renderer ?? (_renderer = GetComponent<Renderer>());
            }
        }

        public void SetColor(BrickColorName brickColorName)
        {
            if (brickColorName == BrickColorName.Unlit)
            {
                Renderer.material = _unlitMaterial;
            }
            else
            {
                // The copy keeps SetColor from changing the _coloredMaterial asset, and later
                // calls only recolor this same instance.
                var material = _material ?? (_material = new Material(_coloredMaterial));
                material.SetColor("_Color", _brickColorSettings.GetNormalColorByName(brickColorName));
                Renderer.material = material;
            }
        }
    }
}
