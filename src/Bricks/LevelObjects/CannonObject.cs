/*
 * Cannon level object that fires a CannonCore each time it takes damage, whatever the amount. The
 * shot leaves from the holder's position toward the holder's negative right axis.
 */
using Welvalin.Level.Balls.Scripts;
using Welvalin.Paddle;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class CannonObject : LevelObject
    {
        private static readonly int HitAnimationName = Animator.StringToHash("Hit");
        private static readonly int RotateDirectionAnimationName = Animator.StringToHash("RotateDir");

        [SerializeField] private Transform _holderTransform;
        [SerializeField] private CannonCore _cannonCore;
        private const int RotateDirectionsCount = 8;
        
        public override void CauseDamage(int damage)
        {
            Animator.SetTrigger(HitAnimationName);
            Shoot();
        }

        protected override void OnPaddleBulletCollision(BulletPaddle paddleBullet)
        {
            CauseDamage(paddleBullet.Damage);
        }

        protected override void OnBallCollision(Ball ball)
        {
            CauseDamage(ball.Damage);
        }

        protected override void OnEnable()
        {
           base.OnEnable();
           // Integer Random.Range excludes its maximum, so the animator gets a direction index
           // from 0 to 7.
           Animator.SetInteger(RotateDirectionAnimationName, Random.Range(0, RotateDirectionsCount));
        }
        
        private void Shoot()
        {
            var cannonCore = Instantiate(_cannonCore).GetComponent<CannonCore>();
            // Passing this lets the core read the config and level and skip collisions with this
            // cannon.
            cannonCore.Launch(_holderTransform.position, -_holderTransform.right, this);
        }

        
    }
}
