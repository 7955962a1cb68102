/*
 * When destroyed, spawns four BreederBrickUnit copies at this brick's position, which slide 5
 * units left, right, forward and back. It then plays the destroy sound and starts the deferred
 * destroy. This replaces the base PlayDestroy, so the OnDestroing event, the destroy effect and
 * the combo sound parameter are not used.
 */
using FMODUnity;
using UnityEngine;

namespace Welvalin.Bricks
{
    public sealed class BreederBrick : Brick
    {
        [SerializeField] private BreederBrickUnit _breederBrickUnitPrefab;

        protected override BrickCategory Category => BrickCategory.Breeder;

        protected override void PlayDestroy()
        {
            if (Category == BrickCategory.Breeder)
            {
                AddBreederBrickChilds();

                RuntimeManager.PlayOneShot(BrickAction6Destroy);
                StartCoroutine(DefferedBrickDestroy());
            }
            else
            {
                base.PlayDestroy();
            }
        }

        private void AddBreederBrickChilds()
        {
            var directions = new[]
            {
                Vector3.left,
                Vector3.right,
                Vector3.forward,
                Vector3.back
            };

            foreach (var end in directions)
            {
                BreederBrickUnit breederBrickUnit = Instantiate(_breederBrickUnitPrefab);
                breederBrickUnit.Transform.parent = Transform.parent;
                breederBrickUnit.Position = Position;

                // Units share this brick's parent, so local positions line up. A brick at x 2
                // sends its right unit toward x 7, at the unit's own height.
                var target = Position + end * 5f;
                target.y = breederBrickUnit.Position.y;

                breederBrickUnit.MoveToToward(target, end);
            }
        }
    }
}
