/*
 * Asset that maps brick color names to a normal and a destroy color, plus a fixed cycle order for
 * stepping a brick to its next color; lookups fall back to magenta when a name has no entry.
 */
using Welvalin.Bricks.Enums;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Bricks
{
    public class BrickColorSettings : ScriptableObject
    {
        /// <summary>
        /// Cycle order for GetNextColor; the last entry wraps to the first.
        /// </summary>
        public static BrickColorName[] ColorOrder = {BrickColorName.Red5, BrickColorName.GrayOrange2, BrickColorName.Orange1, BrickColorName.Yellow0, BrickColorName.Green3, BrickColorName.GrayGreen4, BrickColorName.Gray7, BrickColorName.Blue6};
        
        public BrickColor[] BrickColors;

        /// <summary>
        /// Example: Yellow0 returns Green3, Blue6 wraps to Red5, and a name missing from ColorOrder
        /// also yields Red5 because index stays 0.
        /// </summary>
        public static BrickColorName GetNextColor(BrickColorName brickColorName)
        {
            var index = 0;
            for (int i = 0; i < ColorOrder.Length; i++)
            {
                if (ColorOrder[i] != brickColorName) continue;
                
                if (i == ColorOrder.Length - 1)
                {
                    index = 0;
                }
                else
                {
                    index = i + 1;
                }
                break;
            }

            return ColorOrder[index];
        }

        public Color GetNormalColorByName(BrickColorName brickColorName)
        {
            // Linear search where the first entry with the name wins; magenta is returned when
            // none matches.
            for (int i = 0; i < BrickColors.Length; i++)
            {
                if (BrickColors[i].Name == brickColorName)
                {
                    return BrickColors[i].NormalColor;
                }
            }

            return Color.magenta;
        }

        /// <summary>
        /// Same lookup as the normal color, returning the DestroyColor field instead.
        /// </summary>
        public Color GetDestroyColorByName(BrickColorName brickColorName)
        {
            for (int i = 0; i < BrickColors.Length; i++)
            {
                if (BrickColors[i].Name == brickColorName)
                {
                    return BrickColors[i].DestroyColor;
                }
            }

            return Color.magenta;
        }
    }

    /// <summary>
    /// One serialized entry of BrickColors.
    /// </summary>
    [System.Serializable]
    public class BrickColor
    {
        public BrickColorName Name;
        public Color NormalColor;
        public Color DestroyColor;
    }
}
