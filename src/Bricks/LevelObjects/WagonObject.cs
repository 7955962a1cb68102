/*
 * Pushes the wagon backwards whenever a ball, a paddle bullet or a damage call hits it, unless it
 * is already moving or its front is blocked. The target point is clamped inside the side and top
 * walls and above the paddle zone. It is then reached with a DOTween move that drives the Moving
 * animator bool. If the wagon front reports a collision mid-move, the tween is killed and the
 * moving state ends at once.
 */
using DG.Tweening;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Paddle;
using UnityEngine;


namespace Welvalin.Bricks.LevelObjects
{
    public class WagonObject : LevelObject
    {
        [SerializeField]
        private BoxCollider   _boxCollider;
        [SerializeField]
        private WagonFront    _wagonFront;

        private const string  HitAnimationName    = "Hit";
        private const string  MovingAnimationName = "Moving";

        /// <summary>
        /// Set from the start of a move until the tween completes or the front collides; hits are
        /// ignored while it is set.
        /// </summary>
        private bool          _isMoving;
        private DG.Tweening.Tweener _tweener;
        private Bounds        _colliderBounds;

        /// <summary>
        /// The damage amount is ignored; any damage acts like a ball or bullet hit.
        /// </summary>
        public override void CauseDamage(int damage)
        {
            WagonHited();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _colliderBounds           = _boxCollider.bounds;
            _wagonFront.OnCollisionChanged += WagonFrontOnOnCollisionChanged;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _wagonFront.OnCollisionChanged -= WagonFrontOnOnCollisionChanged;
        }

        private void WagonFrontOnOnCollisionChanged(bool isCollided)
        {
            // Only a front collision during a move stops it; while idle, WagonHited checks
            // IsStayCollided instead.
            if (isCollided && _isMoving)
            {
                if (_tweener != null)
                {
                    _tweener.Kill();
                }
                StopMoving();
            }
        }

        protected override void OnPaddleBulletCollision(BulletPaddle paddleBullet)
        {
            WagonHited();
        }

        protected override void OnBallCollision(Ball ball)
        {
            WagonHited();
        }

        private void StopMoving()
        {
            _isMoving = false;
            Animator.SetBool(MovingAnimationName, _isMoving);
        }

        private void WagonHited()
        {
            if (_isMoving)
            {
                return;
            }

            Animator.SetTrigger(HitAnimationName);
            if (_wagonFront.IsStayCollided)
            {
                return;
            }

            Move();
        }

        private void Move()
        {
            Vector3 endPoint = CalculateMoveEndpoint();
            float distance   = Vector3.Distance(transform.position, endPoint);

            // Moves shorter than 0.1 units, e.g. when the wagon already sits at a clamped edge,
            // are skipped without entering the moving state.
            if (distance < 0.1f)
            {
                return;
            }

            _isMoving = true;
            Animator.SetBool(MovingAnimationName, _isMoving);

            _tweener = transform.DOMove(endPoint, LevelObjectConfig.WagonMoveTime)
                .OnComplete(StopMoving);
        }

        private Vector3 CalculateMoveEndpoint()
        {
            // Margins are two thirds of the collider size, e.g. a 1.5-wide collider keeps the
            // position 1 unit from each side wall's inner face.
            float minX = Level.LeftWallBounds.max.x + _colliderBounds.size.x / 1.5f;
            float maxX = Level.RightWallBounds.min.x - _colliderBounds.size.x / 1.5f;
            float maxZ = Level.TopWallBounds.min.z - _colliderBounds.size.z / 1.5f;
            float minZ = Level.PaddleZone.Bounds.max.z + _colliderBounds.size.z / 1.5f;

            Vector3 endPoint = transform.position + -transform.forward * LevelObjectConfig.WagonDistance;
            endPoint = new Vector3(Mathf.Clamp(endPoint.x, minX, maxX),
                endPoint.y,
                Mathf.Clamp(endPoint.z, minZ, maxZ));

            return endPoint;
        }

    }
}
