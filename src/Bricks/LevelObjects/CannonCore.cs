/*
 * Projectile fired by a cannon object. Launch places it at a fixed height of 1 and makes it ignore
 * collisions with the balls present at launch and with every wall section collider. Update moves
 * it along its direction at CannonCoreSpeed and removes it once it leaves the field. A collision
 * with a wall, shield, brick or level object spawns a simple clash ball at the impact point,
 * destroys the core and damages what it struck.
 */
using Welvalin.Balls.Enums;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class CannonCore : MonoBehaviour
    {
        [SerializeField] private Collider _collider;

        private Vector3 _direction;
        private CannonObject _cannonObject;
        private Transform _transform;
        private bool _isLaunched;

        /// <summary>
        /// Must be called right after instantiation, because Update does nothing until _isLaunched
        /// is set here. Balls spawned later are not added to the ignore list.
        /// </summary>
        public void Launch(Vector3 startPoint, Vector3 direction, CannonObject cannonObject)
        {
            _direction = direction;
            _cannonObject = cannonObject;
            _transform = transform;
            _transform.position = new Vector3(startPoint.x, 1f, startPoint.z);
            _isLaunched = true;

            for (var i = 0; i < _cannonObject.Level.Balls.Count; i++)
            {
                Physics.IgnoreCollision(_collider, _cannonObject.Level.Balls[i].Collider);
            }
            
            var wallSections = FindObjectsOfType<WallSection>();

            for (var i = 0; i < wallSections.Length; i++)
            {
                for (var j = 0; j < wallSections[i].BoxColliders.Length; j++)
                {
                    Physics.IgnoreCollision(_collider, wallSections[i].BoxColliders[j]);
                }
            }
        }

        private void Update()
        {
            if (!_isLaunched)
            {
                return;
            }

            _transform.position += _direction * 
                                    _cannonObject.LevelObjectConfig.CannonCoreSpeed * Time.deltaTime;

            if (!_cannonObject.Level.IsObjectInField(_transform.position))
            {
                Destroy(gameObject);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            var objectCollided = collision.gameObject;
            // Collisions before launch, and with the cannon that fired it, are ignored.
            if (!_isLaunched || objectCollided == _cannonObject.gameObject)
            {
                return;
            }

            if (objectCollided.CompareTag("Wall") ||  
                objectCollided.CompareTag("ShieldBrickShield") ||  
                objectCollided.CompareTag("Brick") ||
                LevelObject.IsLevelObject(objectCollided))
            {
                _cannonObject.Level.PrefabFactory.InstantiateClashBall(BallCategory.Simple, transform.position);
                // Unity's Destroy takes effect at the end of the frame, so the damage code below
                // still runs for this collision.
                Destroy(gameObject);
            }

            if (objectCollided.CompareTag("Brick"))
            {
                var brick = objectCollided.GetComponentInParent<Brick>();
                if (brick != null)
                {
                    brick.CauseDamage(_cannonObject.LevelObjectConfig.CannonCoreDamage, false);
                }
            }

            else if (LevelObject.IsLevelObject(objectCollided))
            {
                // Hitting another cannon through CauseDamage makes that cannon fire its own core.
                var levelObject = objectCollided.GetComponent<LevelObject>();
                if (levelObject != null)
                {
                    levelObject.CauseDamage(_cannonObject.LevelObjectConfig.CannonCoreDamage);
                }
            }
        }
    }
}
