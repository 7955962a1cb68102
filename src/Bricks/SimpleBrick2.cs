/*
 * A healer brick. When it is destroyed, it hides its view and waits one frame. Then, if bricks
 * remain in the level and its config has a positive heal amount, it asks its BrickHealer to heal.
 */
using System.Collections;
using UnityEngine;

namespace Welvalin.Bricks
{
    public class SimpleBrick2 : Brick
    {
        [SerializeField]
        private BrickHealer _brickHealer;

        protected override BrickCategory Category => BrickCategory.Simple2;

        protected override void Reset()
        {
            base.Reset();
            // Reset binds the healer to this brick.
            _brickHealer.Init(this);
        }

        protected override IEnumerator DefferedBrickDestroy()
        {
            DisableBrickView();

            yield return true;

            if (CanHeal())
            {
                _brickHealer.Heal();
            }
        }

        private bool CanHeal()
        {
            return Level.GetBricks().Length > 0 && BrickConfig.HealAmount > 0;
        }

        public override bool IsHealer()
        {
            return true;
        }
    }
}
