/*
 * Adds an idle heal effect, shown at Start only when the brick's config has a positive HealAmount.
 */
using UnityEngine;

namespace Welvalin.Bricks.BrickView
{
    public class SimpleBrick2View : BrickView
    {
        [SerializeField]
        private Transform _idleHealEffect;

        protected override void Start()
        {
            base.Start();
            _idleHealEffect.gameObject.SetActive(Brick.BrickConfig.HealAmount > 0);
        }
    }
}
