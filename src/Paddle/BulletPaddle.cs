/*
 * Projectile fired by the gun paddle. It moves straight along +z at a fixed speed each unpaused
 * frame and raises OnDestroyed when it hits a wall or shield, or after it damages a brick or level
 * object.
 */
using FMODUnity;
using Welvalin.Bricks;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Paddle
{
    public class BulletPaddle : BaseSceneObject
    {
        private Vector3 _velocity;

        [SerializeField]
        private float _speed = 40.0f;

        [SerializeField]
        private int _damage = 1;

        /// <summary>
        /// Read-only access to the damage amount set in the Inspector.
        /// </summary>
        public int Damage
        {
            get { return _damage; }
        }

        public QAction<BulletPaddle> OnDestroyed = new QAction<BulletPaddle>();

        public void SetLocation(Vector3 position)
        {
            // Only x and z come from the given position; the height is fixed at 1.
            transform.position = new Vector3(position.x, 1, position.z);
        }

        private void Start()
        {
            // With the default speed of 40 and a frame of 0.02 s, the bullet moves 0.8 units per
            // frame.
            _velocity = Vector3.forward * _speed;
        }

        private void OnCollisionEnter(Collision collision)
        {
            GameObject go = collision.gameObject;

            // These surfaces stop the bullet without taking any damage.
            if (go.CompareTag("Wall") || go.CompareTag("ProtectiveWall") || go.CompareTag("ShieldBrickShield"))
                OnDestroyed.Invoke(this);
        }

        private void OnCollisionExit(Collision collision)
        {
            GameObject go = collision.gameObject;

            if (go.CompareTag("Brick"))
            {
                // The brick's component is on the parent of the tagged collider object, not on the
                // object itself.
                var brick = go.transform.parent.GetComponent<Brick>();
                if (brick != null)
                {
                    brick.CauseDamage(_damage, false);
                    OnDestroyed.Invoke(this);
                }
            }

            if (LevelObject.IsLevelObject(go))
            {
                var levelObject = go.GetComponent<LevelObject>();
                if (levelObject != null)
                {
                    levelObject.CauseDamage(_damage);
                    OnDestroyed.Invoke(this);
                }
            }
        }

        private void Update()
        {
            // While paused, the bullet stays where it is.
            if (Paused) return;
            transform.position += _velocity * Time.deltaTime;
        }
    }
}
