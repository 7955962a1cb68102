/*
 * Applies a colliding ball's damage to the assigned brick. This happens only during the Game phase
 * and only for objects tagged Ball, and a hidden brick is revealed first.
 */
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Bricks.Behaviours
{
    public class BrickCollisionController : MonoBehaviour
    {
        [SerializeField] protected Brick _brick;

        protected virtual void OnCollisionEnter(Collision collision)
        {
            if (_brick.Level.LevelPhase != LevelPhase.Game)
            {
                return;
            }

            GameObject collisionObject = collision.gameObject;

            if (!collisionObject.CompareTag("Ball"))
            {
                return;
            }

            // The Ball tag is taken to mean the object carries a Ball component.
            Ball ball = collisionObject.GetComponent<Ball>();

            if (!_brick.Visible)
            {
                _brick.Visible = true;
            }

            _brick.CauseDamage(ball.Damage);
        }
    }
}
