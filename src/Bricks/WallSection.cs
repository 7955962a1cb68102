/*
 * Bounces balls off a protective wall section using a sphere cast along the ball's previous
 * velocity. The Collided flag allows one bounce per contact until the collision ends. The ball's
 * WallHited field blocks further bounces once any wall section has bounced that ball.
 */
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks
{
    public class WallSection : MonoBehaviour
    {
        private bool Collided { get; set; }
        private bool Triggered { get; set; }

        public BoxCollider[] BoxColliders { get; private set; }

        public void DisableColliders()
        {
            foreach (var collider in BoxColliders)
            {
                collider.enabled = false;
            }
        }

        private void Awake()
        {
            // Filled in Awake; DisableColliders relies on it.
            BoxColliders = GetComponents<BoxCollider>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if(Triggered || !other.gameObject.CompareTag("Ball")) return;
            Triggered = true;
        }

        private void OnCollisionEnter(Collision collision)
        {
            RaycastHit hit;

            if (!collision.gameObject.CompareTag("Ball") || Collided) return;

            Ball currentBall = collision.gameObject.GetComponent<Ball>();
            if (currentBall == null) return;

            // Casts up to 10 units along the ball's old velocity; only a hit on a
            // ProtectiveWall-tagged collider counts, and its normal sets the reflected velocity.
            if (Physics.SphereCast(currentBall.Position, currentBall.Radius, currentBall.OldVelocity, out hit, 10f))
            {
                if (!hit.collider.CompareTag("ProtectiveWall") || Collided || currentBall.WallHited == gameObject)
                {
                    return;
                }

                if (currentBall.WallHited != null)
                {
                    return;
                }

                Collided = true;

                currentBall.Velocity = Vector3.Reflect(currentBall.OldVelocity, hit.normal);
                currentBall.WallHited = gameObject;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            Triggered = false;
        }

        private void OnCollisionExit(Collision collision)
        {
            Collided = false;
        }
    }
}
