/*
 * Destruction effect for shield bricks. After the base color setup, it turns itself about the y
 * axis to match the shield's orientation: South 0, West 90, East -90 and North 180 degrees.
 */
using Welvalin.UI.Arkanoid.Bricks;
using UnityEngine;

namespace Welvalin.Bricks.DestroyBrick
{
    public class ShieldBrickDestroy : DestroyBrick
    {
        public override void Show(Brick brick)
        {
            base.Show(brick);
            // The cast throws InvalidCastException if the brick passed in is not a ShieldBrick.
            var shield = (ShieldBrick) brick;
            switch (shield.Orientation)
            {
                case ShieldOrientation.South:
                    transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                    break;
                case ShieldOrientation.West:
                    transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                    break;
                case ShieldOrientation.East:
                    transform.rotation = Quaternion.Euler(0f, -90f, 0f);
                    break;
                case ShieldOrientation.North:
                    transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                    break;
            }
        }
    }
}
