/*
 * Base class for level objects. On enable it registers with the level and listens for the flying
 * camera becoming ready. It turns ball and paddle-bullet collisions into calls to abstract
 * handlers, and it plays the appearance animation when the flying camera trigger touches it or the
 * camera reports ready. Subclasses supply CauseDamage and the two collision handlers.
 */
using Welvalin.Balls.Scripts.Helper;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Paddle;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public abstract class LevelObject : BaseSceneObject
    {
        private static readonly int AppearanceTriggerName = Animator.StringToHash("Appearance");

        [SerializeField] private Animator _animator;
        [SerializeField] private LevelObjectConfig _levelObjectConfig;

        private Arkanoid.Level _level;
        private Transform _transform;

        public Transform Transform { get { return _transform ?? (_transform = transform); } }

        public LevelObjectConfig LevelObjectConfig
        {
            get { return _levelObjectConfig; }
        }

        public Arkanoid.Level Level
        {
            // The level is found by a scene search on first use and cached. If FindObjectOfType
            // returns null, the next access searches again.
            get { return _level ?? (_level = FindObjectOfType<Arkanoid.Level>()); }
        }

        protected Animator Animator
        {
            get { return _animator; }
        }

        /// <summary>
        /// Identification is by tag only, so an object counts here only if it carries one of these
        /// three tags.
        /// </summary>
        public static bool IsLevelObject(GameObject go)
        {
            return go.CompareTag("BombBrick") || 
                   go.CompareTag("WagonBrick") || 
                   go.CompareTag("CannonBrick");
        }

        protected virtual void OnEnable()
        {
            Level.AddLevelObject(this);
            Level.FlyingCameraController.OnCameraReady += FlyingCameraControllerOnOnCameraReady;
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("FlyingCameraTrigger"))
            {
                OnFlyingCameraCollision();
            }
        }

        protected virtual void OnCollisionEnter(Collision other)
        {
            // A collision counts only if the object has the tag and also carries the matching
            // component; a tag without the component is ignored.
            if (other.gameObject.CompareTag("Ball"))
            {
                var ball = other.transform.GetComponent<Ball>();
                if (ball != null)
                {
                    OnBallCollision(ball);
                }
            }

            if (other.gameObject.CompareTag("BulletPaddle"))
            {
                var bullet = other.transform.GetComponent<BulletPaddle>();
                if (bullet != null)
                {
                    OnPaddleBulletCollision(bullet);
                }
            }
        }
        
        
        protected virtual void OnDisable()
        {
            Level.FlyingCameraController.OnCameraReady -= FlyingCameraControllerOnOnCameraReady;
        }

        /// <summary>
        /// Removes this object from the level's list while it stays in the scene. BombObject calls
        /// this as soon as it is hit, before its delayed blast.
        /// </summary>
        protected virtual void RemoveLevelObject()
        {
            Level.RemoveLevelObject(this);
        }

        private void FlyingCameraControllerOnOnCameraReady()
        {
            OnFlyingCameraCollision();
        }

        protected virtual void OnFlyingCameraCollision()
        {
            Animator.SetTrigger(AppearanceTriggerName);
        }

        public abstract void CauseDamage(int damage);

        protected abstract void OnPaddleBulletCollision(BulletPaddle paddleBullet);

        protected abstract void OnBallCollision(Ball ball);
    }
}
