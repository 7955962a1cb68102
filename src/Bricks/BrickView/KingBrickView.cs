/*
 * King-brick view that finds a KingBrickHealthBar in the scene when none is assigned. At Start it
 * calls SetCanBeOpened on that bar, after the base reset.
 */
using UnityEngine;

namespace Welvalin.Bricks.BrickView
{
    public class KingBrickView : BrickView
    {

        public override BrickHealthBar HealthBar { get { return _healthBar ?? (_healthBar = FindObjectOfType<KingBrickHealthBar>()); } }

        protected override void Start()
        {
            base.Start();
            // The cast requires the assigned or found bar to be a KingBrickHealthBar.
            var kingHealthBar = (KingBrickHealthBar) HealthBar;
            kingHealthBar.SetCanBeOpened();
        }
    }
}
