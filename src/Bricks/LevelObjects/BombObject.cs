/*
 * Level object that arms itself when hit by a ball, a paddle bullet or any damage: it plays its
 * hit animation and sound and unregisters from the level. After BombDelay it detonates, damaging
 * every brick and level object within BombRadius, and destroys itself one second later. The
 * countdown holds while the level is paused.
 */
using System.Collections;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Paddle;
using UnityEngine;
using FMODUnity;

namespace Welvalin.Bricks.LevelObjects
{
    public class BombObject : LevelObject
    {
        private static readonly int DieAnimationName = Animator.StringToHash("Die");
        private static readonly int HitAnimationName = Animator.StringToHash("Hit");

        [SerializeField][EventRef]
        private string BombDestroySound;
        
        private bool _startDamage;
        private float _damageDelay;

        /// <summary>
        /// The damage amount is ignored; any hit arms the bomb. A further hit before detonation
        /// restarts the countdown from BombDelay.
        /// </summary>
        public override void CauseDamage(int damage)
        {
           Animator.SetTrigger(HitAnimationName);
           RuntimeManager.PlayOneShot(BombDestroySound);
           RemoveLevelObject();
           _damageDelay = LevelObjectConfig.BombDelay;
           _startDamage = true;
        }

        protected override void OnPaddleBulletCollision(BulletPaddle paddleBullet)
        {
            CauseDamage(paddleBullet.Damage);
        }

        protected override void OnBallCollision(Ball ball)
        {
            CauseDamage(ball.Damage);
        }

        private void Update()
        {
         if (!_startDamage || Level.Paused)
         {
             return;
         }

         
            _damageDelay -= Time.deltaTime;
            if (_damageDelay <= 0)
            {
                _startDamage = false;
                StartCoroutine(MakeDamageInRadiusWithDelay());
            }
        }

        private IEnumerator MakeDamageInRadiusWithDelay()
        {
            Animator.SetTrigger(DieAnimationName);

            // The radius test is a full 3D distance and is inclusive. With BombRadius 2, a brick 2
            // units away is damaged and one 2.1 away is not.
            var bricks = Level.GetBricks();
            for (var i = 0; i < bricks.Length; i++)
            {
                if (IsPositionInDamageRadius(bricks[i].Transform.position))
                {
                    bricks[i].CauseDamage(LevelObjectConfig.BombDamage, false);
                }
            }
            var objects = Level.GetLevelObjects();
            for (var i = 0; i < objects.Length; i++)
            {
              if (IsPositionInDamageRadius(objects[i].Transform.position))
              {
                  objects[i].CauseDamage(LevelObjectConfig.BombDamage);
              }
            }

            // Keeps the object in the scene for one second after the blast, while the die
            // animation runs.
            yield return new WaitForSeconds(1);
            Destroy(gameObject);
        }

        private bool IsPositionInDamageRadius(Vector3 pos)
        {
            return Vector3.Distance(transform.position, pos) <= LevelObjectConfig.BombRadius;
        }
    }
}
