/*
 * Tracks which blocking colliders currently touch the front of a wagon and raises
 * OnCollisionChanged only when that touching state flips. Enter and Stay record colliders keyed by
 * instance ID and Exit removes them. Each LateUpdate drops entries whose collider was destroyed or
 * disabled, then recomputes the state.
 */
using System.Collections.Generic;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class WagonFront : MonoBehaviour
    {
        [SerializeField] private WagonObject _wagonObject;

        public QAction<bool> OnCollisionChanged = new QAction<bool>();
        
        private bool _isStayCollided;
        /// <summary>
        /// Entries are keyed by collider instance ID, so each collider is counted once even though
        /// Stay reports it every physics step.
        /// </summary>
        private readonly Dictionary<int,Collider> _collidedObjects = new Dictionary<int, Collider>();


        public bool IsStayCollided
        {
            get
            {
                return _isStayCollided;
            }

            // This guard makes repeated assignments of the same value silent, so listeners hear
            // each change once.
            private set
            {
                if (_isStayCollided == value)
                {
                    return;
                }
                _isStayCollided = value;
                OnCollisionChanged.Invoke(_isStayCollided);
            }
        }

        private void LateUpdate()
        {
            if (_collidedObjects.Count == 0)
            {
                return;
            }
            ControlOnCollisionExit();
        }

        private void OnCollisionEnter(Collision other)
        {

            if (IsSelfCollided(other) ||
                !CanCollideWithWagon(other.gameObject) || 
                _collidedObjects.ContainsKey(other.collider.GetInstanceID()))
            {
                return;
            }

            _collidedObjects.Add(other.collider.GetInstanceID(), other.collider);
            IsStayCollided = _collidedObjects.Count > 0;
        }
        
        /// <summary>
        /// Re-running the Enter checks each step adds any collider not yet recorded; ones already
        /// recorded are skipped by the key check.
        /// </summary>
        private void OnCollisionStay(Collision other)
        {
            OnCollisionEnter(other);
        }

        private void OnCollisionExit(Collision other)
        {
            if (IsSelfCollided(other) || 
                !CanCollideWithWagon(other.gameObject) ||
                !_collidedObjects.ContainsKey(other.collider.GetInstanceID()))
            {
                return;
            }

            _collidedObjects.Remove(other.collider.GetInstanceID());
            IsStayCollided = _collidedObjects.Count > 0;
        }

        private bool CanCollideWithWagon(GameObject go)
        {
            return go.CompareTag("Brick") || go.CompareTag("WagonBrick") || go.CompareTag("CannonBrick") || go.CompareTag("ProtectiveWall")|| go.CompareTag("ShieldBrickShield") || go.CompareTag("BombBrick");
        }

        private bool IsSelfCollided(Collision other)
        {
            return other.gameObject == _wagonObject.gameObject;
        }

        private void ControlOnCollisionExit()
        {
            var excludeObjects = new List<int>();
            foreach (var collided in _collidedObjects)
            {
                // Unity's overloaded equality makes a destroyed collider compare equal to null, so
                // both destroyed and disabled colliders are dropped here.
                if (collided.Value == null || !collided.Value.enabled)
                {
                    excludeObjects.Add(collided.Key);
                }
            }
            
            // Keys are gathered first because removing from a Dictionary while enumerating it
            // throws.
            foreach (var item in excludeObjects)
            {
                _collidedObjects.Remove(item);
            }

            IsStayCollided = _collidedObjects.Count > 0;
        }
    }
}
