/*
 * An armor-giving brick. While it is alive, ready and configured with a positive ArmorValue, it
 * gives armor every half second to each other brick that has a BrickArmor and lies within
 * ArmorShieldRadius.
 */
using UnityEngine;

namespace Welvalin.Bricks
{
    public class SimpleBrick5 : Brick
    {
        private const float OverlapSphereInterval = 0.5f;

        private float _currentOverlapSphereTimer;

        protected override BrickCategory Category => BrickCategory.Simple5;

        private void Awake()
        {
            _currentOverlapSphereTimer = 0f;
        }

        private void Update()
        {
            if (Health <= 0 || !IsReady || BrickConfig.ArmorValue <= 0)
            {
                return;
            }

            // The timer starts at zero, so the first broadcast happens on the first eligible
            // frame. The countdown stops while the brick is not eligible, so repeats come every
            // 0.5 s of eligible time.
            _currentOverlapSphereTimer -= Time.deltaTime;
            if (_currentOverlapSphereTimer <= 0f)
            {
                BroadcastShield();
                _currentOverlapSphereTimer = OverlapSphereInterval;
            }
        }

        private void BroadcastShield()
        {
            Brick[] bricks = Level.GetBricks();
            for (int i = 0; i < bricks.Length; i++)
            {
                if (bricks[i].gameObject != gameObject && bricks[i].BrickArmor != null
                                                       && bricks[i].GetDistanceTo(Transform.position) <= BrickConfig.ArmorShieldRadius)
                {
                    bricks[i].BrickArmor.SetArmor(.525f, BrickConfig.ArmorValue);
                }
            }
        }
    }
}
