/*
 * Turns an eye toward a target on each frame after animation, then adds a fixed rotation offset;
 * it stays still while inactive or without a target.
 */
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    public class BallEye : MonoBehaviour
    {
        [SerializeField] private Transform _target;
        [SerializeField] private Vector3 _rotation;

        private Transform _transform;
        [SerializeField] private float _eyeOffset = 15f;
        private bool _isActive = true;

        public bool IsLookInDirection = true;

        public Transform Target
        {
            private get => _target;
            set => _target = value;
        }

        /// <summary>
        /// With IsLookInDirection the eye looks at its own x plus _eyeOffset, at the target's
        /// height and depth, so it follows only y and z; otherwise it uses the target's x plus
        /// _eyeOffset. Example: eye x 0, target (3, 1, 2) and offset 15 give (15, 1, 2) or (18, 1,
        /// 2).
        /// </summary>
        private Vector3 TargetPoint
        {
            get
            {
                if (!IsLookInDirection)
                {
                    var position = _target.position;
                    return new Vector3(position.x
                                       + _eyeOffset, _target.position.y, _target.position.z);
                }
                
                return _target != null ? new Vector3(Transform.position.x
                                                  + _eyeOffset, _target.position.y, _target.position.z) : Vector3.zero;
            }
        }

        public bool IsActuve
        {
            set => _isActive = value;
        }

        private Transform Transform => _transform ?? (_transform = transform);

        private void LateUpdate()
        {
            if (!_isActive || Target == null)
            {
                return;
            }

            Transform.LookAt(TargetPoint);
            Transform.eulerAngles += _rotation;
        }
    }
}
