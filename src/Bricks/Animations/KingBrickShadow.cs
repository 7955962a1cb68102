/*
 * Each frame this pins the object's world Y at 0.2 and keeps its X and Z, so it stays on one flat
 * plane.
 */
using UnityEngine;

namespace Welvalin.Bricks.Animations
{
    public class KingBrickShadow : MonoBehaviour
    {
        private Transform _transform;

        private Transform Transform => _transform ?? (_transform = transform);

        private Vector3 Position
        {
            get => Transform.position;
            set => Transform.position = value;
        }

        private void Update()
        {
            Position = new Vector3(Position.x, 0.2f, Position.z);
        }
    }
}
