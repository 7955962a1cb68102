/*
 * Handles hits on either part of a shield brick. An instance flagged as the shield only plays the
 * kick sound. The other instance passes ball hits to the base damage path, then rotates the
 * ShieldBrick if it survives the hit; a paddle bullet hit always rotates it.
 */
using FMODUnity;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Bricks.Behaviours
{
    public class ShieldBrickCollisionController : BrickCollisionController
    {
        [SerializeField] private bool _isShield;
        [SerializeField, EventRef] private string _shieldEventKick;

        public void ShieldCollided(Collision collision)
        {
            RuntimeManager.PlayOneShot(_shieldEventKick);
        }

        protected override void OnCollisionEnter(Collision collision)
        {
            // The tag filter comes before the phase check, so the shield sound plays in any level
            // phase.
            if (!collision.collider.CompareTag("Ball") && !collision.collider.CompareTag("BulletPaddle"))
            {
                return;
            }

            if (_isShield)
            {
                ShieldCollided(collision);
                return;
            }

            // The assigned brick must be a ShieldBrick for this cast to succeed.
            ShieldBrick shieldBrick = (ShieldBrick) _brick;

            if (shieldBrick.Level.LevelPhase != LevelPhase.Game)
            {
                return;
            }

            if (collision.gameObject.CompareTag("Ball"))
            {
                base.OnCollisionEnter(collision);

                if (shieldBrick.Health <= 0)
                {
                    return;
                }

                shieldBrick.Rotate();
            }
            else if (collision.gameObject.CompareTag("BulletPaddle"))
            {
                shieldBrick.Rotate();
            }
        }
    }
}
