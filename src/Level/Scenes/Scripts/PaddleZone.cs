/*
 * Tests whether a point lies over the paddle zone's box collider, ignoring the point's own height.
 */
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    public class PaddleZone : MonoBehaviour
    {
        private BoxCollider _collider;

        private BoxCollider Collider => _collider ?? (_collider = GetComponent<BoxCollider>());

        public Bounds Bounds => Collider.bounds;

        public bool IsInsideZone(Vector3 point)
        {
            return IsInsideZone(point.x, point.z);
        }

        private bool IsInsideZone(float x, float z)
        {
            var bounds = Bounds;
            // The point's y is replaced by half this object's y, e.g. 1 when the zone sits at y 2.
            return bounds.Contains(new Vector3(x, transform.position.y / 2, z));
        }
    }
}
