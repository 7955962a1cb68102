/*
 * A simple brick that, after MoveToToward is called, moves each frame toward its target at
 * _moveSpeed units per second. It stops on arrival, or when a box cast in its direction hits
 * something other than a ball within half its collider width.
 */
using UnityEngine;

namespace Welvalin.Bricks
{
    public sealed class BreederBrickUnit : Brick
    {
        private Vector3 _targetPosition;
        private bool _isMove;
        private Vector3 _direction;

        [SerializeField] private float _moveSpeed = 10f;
        private BoxCollider _boxCollider;

        public bool BrickAppearance => false;

        protected override BrickCategory Category => BrickCategory.Simple;

        public void MoveToToward(Vector3 target, Vector3 direction)
        {
            _targetPosition = target;
            _isMove = true;
            _direction = direction;
        }

        public BoxCollider BoxCollider => _boxCollider ?? (_boxCollider = GetComponent<BoxCollider>());

        private void Update()
        {
            if (!_isMove)
            {
                return;
            }

            Position = Vector3.MoveTowards(Position, _targetPosition, _moveSpeed * Time.deltaTime);

            if (Physics.BoxCast(Transform.position, BoxCollider.size / 2, _direction, out RaycastHit hit))
            {
                // With a collider width of 2, any non-ball obstacle 1 unit away or closer stops
                // the unit where it is.
                if (!hit.transform.gameObject.CompareTag("Ball") && hit.distance <= BoxCollider.size.x / 2f)
                {
                    _isMove = false;
                    return;
                }
            }

            // The exact comparison works because MoveTowards lands exactly on the target instead
            // of overshooting it.
            if (Position == _targetPosition)
            {
                _isMove = false;
            }
        }
    }
}
