/*
 * Moves a brick back and forth along its configured path with a looping DOTween path tween, and
 * only for bricks tagged SimpletonBrickUnit4. Touching another brick, a protective wall or a bomb
 * brick flips the running tween and records the new direction. When a loop ends in a direction
 * other than the one the tween was built for, the tween is rebuilt from the matching waypoint
 * array. Pause, unpause and death pause or resume the tweens on the brick's transform, and the
 * tween is created on appearance or on entering SelectBall.
 */
using System.Collections.Generic;
using DG.Tweening;
using Welvalin.Bricks.Animations;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Bricks
{
    public class MovableBrick : MonoBehaviour
    {
        private bool                    _movable;
        private Tween                   _tween;
        private TweenDirection          _direction;
        /// <summary>
        /// Cleared after each flip and set again on the next tween update, so several contacts
        /// before that update flip the direction only once.
        /// </summary>
        private bool                    _canChangeDirection;
        /// <summary>
        /// Direction the current tween was built with; compared with _direction at each loop end.
        /// </summary>
        private TweenDirection          _playingDirection;
        /// <summary>
        /// Tweens paused by StopTweening, kept so StartTweening can resume the same ones.
        /// </summary>
        private List<Tween>             _pausedTweens = new List<Tween>();

        [SerializeField]
        private SimpletonBrick _brick;

        private Vector3[] _forwardPlayWaypoints  = new Vector3[0];
        private Vector3[] _backwardPlayWaypoints = new Vector3[0];

        private enum TweenDirection
        {
            Forward,
            Backward
        }

        private SimpletonBrick Brick => _brick;

        private bool Movable
        {
            get { return _movable; }
            set
            {
                // Setting the flag also updates the animator and pauses or resumes the brick's
                // tweens.
                _movable = value;
                ((MovableBrickAnimator) Brick.BrickAnimator).SetMovingState(_movable);
                if (!Movable)
                {
                    StopTweening();
                }
                else
                {
                    StartTweening();
                }
            }
        }

        protected void Start()
        {
            // Bricks without this tag never build waypoints, and StartTween returns early for
            // them.
            Movable = Brick.gameObject.CompareTag("SimpletonBrickUnit4");
            if (Movable)
            {
                _direction = TweenDirection.Forward;
            }
            _canChangeDirection = true;

            if (Movable)
            {
                InitWaypoints();
            }

            // Kills any existing tween before building a new one, so a reappearing brick never
            // runs two path tweens.
            Brick.OnAppearance += () =>
            {
                if (_tween != null)
                    _tween.Kill();

                StartTween();
            };

            Brick.OnDamaged += (brick) =>
            {
                if (brick.Health <= 0)
                {
                    StopTweening();
                }
            };

            Brick.OnPause += StopTweening;
            Brick.OnUnpause += StartTweening;

            Brick.Level.OnLevelPhaseChanged += (phase) =>
            {
                if (phase != LevelPhase.SelectBall)
                {
                    return;
                }

                // On entering SelectBall, a tween is created only if none exists yet, e.g. from
                // OnAppearance.
                if (_tween == null)
                {
                    StartTween();
                }
            };
        }

        protected void OnTriggerEnter(Collider other)
        {
            // Trigger contacts also accept bomb bricks; solid collisions below accept only bricks
            // and protective walls.
            if (
                !Movable ||
                !_canChangeDirection ||
                (!other.CompareTag("Brick") &&
                !other.CompareTag("ProtectiveWall") &&
                !other.CompareTag("BombBrick"))
            ) return;

            // Flip reverses the running tween in place; _direction records this so the next loop
            // end rebuilds the tween with the other waypoint array.
            _tween.Flip();
            _direction = _direction == TweenDirection.Forward ? TweenDirection.Backward : TweenDirection.Forward;
            _canChangeDirection = false;
        }

        void OnCollisionEnter(Collision collision)
        {
            if (
                !Movable ||
                !_canChangeDirection ||
                (!collision.gameObject.CompareTag("Brick") &&
                !collision.gameObject.CompareTag("ProtectiveWall"))
            ) return;

            _tween.Flip();
            _direction = _direction == TweenDirection.Forward ? TweenDirection.Backward : TweenDirection.Forward;
            _canChangeDirection = false;
        }

        private void InitWaypoints()
        {
            // With no configured points, both arrays hold only the current position, giving a
            // tween that stays in place.
            if (Brick.BrickConfig.Path.Points.Length == 0)
            {
                _forwardPlayWaypoints = new[]
                {
                    new Vector3(Brick.Transform.position.x, Brick.Transform.position.y, Brick.Transform.position.z)
                };
                _backwardPlayWaypoints = new[]
                {
                    new Vector3(Brick.Transform.position.x, Brick.Transform.position.y, Brick.Transform.position.z)
                };
            }
            else
            {
                _forwardPlayWaypoints = Brick.BrickConfig.Path.Points;
                _backwardPlayWaypoints = new Vector3[Brick.BrickConfig.Path.Points.Length];
                // The backward array is a reversed copy, so reversing leaves the config's Points
                // array untouched; the forward array references that array directly.
                _forwardPlayWaypoints.CopyTo(_backwardPlayWaypoints, 0);

                System.Array.Reverse(_backwardPlayWaypoints);
            }
        }

        private void StartTween()
        {
            if (!Movable)
            {
                return;
            }

            float time = Brick.BrickConfig.MoveTime;

            // A positive MoveSpeed overrides MoveTime, e.g. a path length of 12 at speed 4 gives a
            // 3 second loop.
            if (Brick.BrickConfig.MoveSpeed > 0)
            {
                time = GetMovePathLength() / Brick.BrickConfig.MoveSpeed;
            }

            // SetOptions(true) closes the path back to its first waypoint, matching the return leg
            // that GetMovePathLength counts; the path is linear and restarts forever.
            _tween = Brick.Transform.DOPath(_direction == TweenDirection.Backward ? _backwardPlayWaypoints : _forwardPlayWaypoints,
                                time, PathType.Linear, PathMode.Ignore)
                .SetLoops(-1, LoopType.Restart)
                .SetOptions(true, AxisConstraint.None, AxisConstraint.None)
                .SetEase(Ease.Linear)
                .OnUpdate(OnTweenUpdate)
                .OnStepComplete(OnTweenCompleteStep);

            _playingDirection = _direction;
        }

        /// <summary>
        /// Gets the length of the whole path.
        /// </summary>
        private float GetMovePathLength()
        {
            float pathLength = 0;

            if (Brick.BrickConfig.Path.Points.Length > 0)
            {
                // Adds the leg from the current position to the first point, each point-to-point
                // leg, and the leg from the last point back; e.g. (0,0,0) through (3,0,0) and
                // (3,0,4) gives 3 + 4 + 5 = 12.
                pathLength += Vector3.Distance(Brick.Position, Brick.BrickConfig.Path.Points[0]);

                for (int i = 1; i < Brick.BrickConfig.Path.Points.Length; i++)
                {
                    pathLength += Vector3.Distance(Brick.BrickConfig.Path.Points[i - 1], Brick.BrickConfig.Path.Points[i]);
                }

                pathLength += Vector3.Distance(Brick.BrickConfig.Path.Points[Brick.BrickConfig.Path.Points.Length - 1], Brick.Position);
            }

            return pathLength;
        }

        private void OnTweenUpdate()
        {
            _canChangeDirection = true;
        }

        private void OnTweenCompleteStep()
        {
            // Loop ends with an unchanged direction are ignored; otherwise the tween is rebuilt in
            // the new direction.
            if (_playingDirection == _direction)
            {
                return;
            }

            _tween.Kill();
            StartTween();
        }

        private void StartTweening()
        {
            if (_pausedTweens == null)
                return;

            foreach (Tween tween in _pausedTweens)
            {
                tween.TogglePause();
            }
        }

        private void StopTweening()
        {
            // When nothing on the transform is tweening, the previous _pausedTweens list is kept.
            if (!DG.Tweening.DOTween.IsTweening(Brick.Transform))
                return;

            // With playingOnly set to true, only tweens that are still playing are collected.
            _pausedTweens = DG.Tweening.DOTween.TweensByTarget(Brick.Transform, true);
            if (_pausedTweens == null)
                return;

            foreach (var tween in _pausedTweens)
            {
                tween.Pause();
            }
        }
    }
}
