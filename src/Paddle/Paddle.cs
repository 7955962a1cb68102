/*
 * Lets the player draw a paddle as a segment on the XZ plane and fits a rope, a collider, two end
 * pillars and a line preview to it. PressDown starts the segment, PressMove drags its end within
 * the length limits, and PressUp (or FinishDraw) completes it only when it spans the gap between
 * the walls, clipping it to them. The Origin and End setters just mark the shape dirty, and
 * Reshape applies it. Update counts down the lockout after a skill hit, moves a completed paddle
 * while Speed is positive, and pins a caught ball to the paddle until UnstickBall launches it.
 */
using System;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Paddle;
using Welvalin.Arkanoid;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Paddle
{
    public class Paddle: BaseSceneObject
    {
        /// <summary>
        /// FMOD parameter on the paddle-set event: PressDown sets it to 0 as it starts the sound,
        /// and PressUp sets it to 1.
        /// </summary>
        private const string OnPaddleSet = "OnPaddleSet";

        [SerializeField]
        [EventRef]
        private string _paddleFail = "event:/Paddle/paddle_fail";
        

        [SerializeField] 
        [EventRef]
        private string _paddleBallCatch = "event:/Paddle/paddle_ball_catch";

        [SerializeField]
        [EventRef]
        private string _paddleSet = "event:/Paddle/paddle_set";

        [SerializeField]
        private Ball _ball;

        [SerializeField]
        private int _minLengthDefault = 2;

        [SerializeField]
        private int _maxLengthDefault = 10;

        /// <summary>
        /// Default for BallSpeedMultiplier, restored by Reset; the setter turns negative values
        /// into 0.
        /// </summary>
        [SerializeField]
        private float _ballSpeedMultiplierDefault;

        [SerializeField]
        private PaddlePillar _left;

        [SerializeField]
        private PaddlePillar _right;

        [SerializeField]
        private PaddleRope _rope;

        [SerializeField]
        private PaddleCollider _paddleCollider;

        [SerializeField]
        private LineRenderer _lineRenderer;

        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Seconds the paddle stays locked out after a skill hit; this is copied into _delay when
        /// the hit happens.
        /// </summary>
        [SerializeField]
        private float _hitPaddleTimeDelay = 2f;

        /// <summary>
        /// Remaining lockout time, counted down in Update only while the rope is hit and the level
        /// is not paused.
        /// </summary>
        [SerializeField]
        private float _delay;

        private Arkanoid.Level _level;

        /// <summary>
        /// Every listed bonus starts off. ActiveBonuses returns this same instance, so changes made
        /// through it change this state.
        /// </summary>
        private readonly Dictionary<BonusMode, bool> _activeBonuses = new Dictionary<BonusMode, bool>
        {
            { BonusMode.BigBall, false },
            { BonusMode.SlowBall, false },
            { BonusMode.SmallBall, false },
            { BonusMode.QuickBall, false },
            { BonusMode.FallingPaddle, false },
            { BonusMode.StickyPaddle, false },
            { BonusMode.ShootingPaddle, false },
            { BonusMode.ExtraBalls, false }
        };

        /// <summary>
        /// _minLength and _maxLength are the allowed paddle length range. Reset sets them from the
        /// defaults, and the End setter enforces them.
        /// </summary>
        private int _minLength;
        
        private int _maxLength;

        private float _ballSpeedMultiplier;

        private static readonly int AnimatorTriggerRopeInit = Animator.StringToHash("Init");
        private static readonly int AnimatorTriggerRopeHit = Animator.StringToHash("Hit");

        /// <summary>
        /// _origin and _end are the paddle endpoints; any change sets _hasPositionChanged so the
        /// next Reshape refits the visuals.
        /// </summary>
        private Vector3 _origin;

        private Vector3 _end;

        /// <summary>
        /// Dirty flag set by the Origin and End setters and cleared by Reshape, which does nothing
        /// while it is false.
        /// </summary>
        private bool _hasPositionChanged;

        private bool _sticky;

        private bool _shooting;

        /// <summary>
        /// Always points along world forward, scaled by Speed; Update subtracts it, so a moving
        /// paddle travels toward negative z.
        /// </summary>
        private Vector3 _velocity;

        /// <summary>
        /// _speedBeforePause and _shootingBeforePause hold the state saved by Pause and restored by
        /// Unpause.
        /// </summary>
        private float _speedBeforePause;

        private bool _shootingBeforePause;

        private EventInstance _paddleSetEvent;

        private EventInstance _paddleFaleEvent;

        public Dictionary<BonusMode, bool> ActiveBonuses => _activeBonuses;

        public PaddleRope Rope => _rope;

        /// <summary>
        /// Looked up with FindObjectOfType on first use and cached afterwards.
        /// </summary>
        private Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Arkanoid.Level>());

        /// <summary>
        /// Turns the ice trail on both pillars on or off; turning it on clears old particles and
        /// restarts the trail.
        /// </summary>
        public bool IcePath
        {
            set
            {
                _left.IcePath.gameObject.SetActive(value);
                _right.IcePath.gameObject.SetActive(value);

                if (!value)
                {
                    return;
                }

                _left.IcePath.Clear();
                _left.IcePath.Play();
                _right.IcePath.Clear();
                _right.IcePath.Play();
            }
        }

        /// <summary>
        /// The catch sound plays on every assignment, including the false set by UnstickBall; true
        /// also restarts the flash particles on both pillars.
        /// </summary>
        public bool StickyPaddleFlash
        {
            set
            {
                RuntimeManager.PlayOneShot(_paddleBallCatch);
                
                _left.StickyFlash.gameObject.SetActive(value);
                _right.StickyFlash.gameObject.SetActive(value);

                if (!value)
                {
                    return;
                }

                _left.StickyFlash.Clear();
                _left.StickyFlash.Play();
                _right.StickyFlash.Clear();
                _right.StickyFlash.Play();
            }
        }

        private int MinLength
        {
            get { return _minLength; }
            set {
                // Values of 0 or less become 1, so the minimum length is never below 1.
                _minLength = value <= 0 ? 1 : value;
            }
        }

        private int MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                _maxLength = value <= 0 ? 1 : value;

                // Keeps Max at least Min: with MinLength 4, assigning 3 yields 4. The recursive
                // assignment runs once, since the two values are then equal.
                if(MaxLength < MinLength)
                {
                    MaxLength = MinLength;
                }
            }
        }

        public float BallSpeedMultiplier
        {
            get
            {
                return _ballSpeedMultiplier;
            }
            private set
            {
                _ballSpeedMultiplier = value >= 0f ? value : 0f;
            }
        }

        public bool Used
        {
            get
            {
                return isActiveAndEnabled;
            }
            set
            {
                // While the rope is locked out by a skill hit, the whole assignment is ignored,
                // including the Reset.
                if (Rope.IsHitted)
                {
                    return;
                }
                
                Reset();
                gameObject.SetActive(value);
                enabled = value;

                // Used reads isActiveAndEnabled, so this checks the state just applied; a disabled
                // paddle also hides its pillars and collider.
                if (!Used)
                {
                    _right.gameObject.SetActive(false);
                    _left.gameObject.SetActive(false);

                    _paddleCollider.Hide();
                }

                if (Ball != null)
                {
                    Ball.gameObject.SetActive(value);
                }
            }
        }

        public Vector3 Origin
        {
            get
            {
                return _origin;
            }
            private set
            {
                if (_origin == value)
                {
                    return;
                }

                _origin = value;

                _hasPositionChanged = true;
            }
        }

        private Vector3 End
        {
            get
            {
                return _end;
            }
            set
            {
                if (_end == value)
                {
                    return;
                }

                _end = value;

                _hasPositionChanged = true;

                // Clamps by moving End along the Origin-to-End direction. With MinLength 2,
                // MaxLength 10 and Origin (0,0,0), an End of (1,0,0) becomes (2,0,0) and (20,0,0)
                // becomes (10,0,0). If End equals Origin the direction is the zero vector, so End
                // stays on Origin and the length stays 0.
                if (Length < MinLength)
                {
                    _end = Origin + (End - Origin).normalized * MinLength;
                }

                if (Length > MaxLength)
                {
                    _end = Origin + (End - Origin).normalized * MaxLength;
                }
            }
        }

        /// <summary>
        /// A full 3D distance, but every point assigned to Origin and End has y 0, so this is the
        /// length in the XZ plane.
        /// </summary>
        public float Length => Vector3.Distance(Origin, End);

        /// <summary>
        /// Propagates to both pillars and the rope, which swap to their sticky visuals; SetBall and
        /// UnstickBall act only while this is true.
        /// </summary>
        public bool Sticky
        {
            get => _sticky;
            set
            {
                _sticky = value;
                _left.IsSticky = Sticky;
                _right.IsSticky = Sticky;
                Rope.IsSticky = Sticky;
            }

        }

        /// <summary>
        /// Propagates to both pillars and the rope; the getter is private and is read by Pause and
        /// HandleCollisionExit.
        /// </summary>
        public bool Shooting
        {
            private get => _shooting;
            set
            {
                _shooting = value;
                _left.IsShooting = Shooting;
                _right.IsShooting = Shooting;
                Rope.IsShooting = Shooting;
            }

        }

        /// <summary>
        /// The sign is dropped, so Speed = -3 gives a velocity of (0,0,3) and a Speed of 3.
        /// </summary>
        public float Speed
        {
            get => _velocity.magnitude;
            set
            {
                var speed = Mathf.Abs(value);
                _velocity = Vector3.forward * speed;
            }
        }

        public float PreviousSpeed { get; set; }

        private Ball Ball
        {
            get => _ball;
            set => _ball = value;
        }

        /// <summary>
        /// Saves speed and shooting before zeroing them, so Unpause can restore both.
        /// </summary>
        public override void Pause()
        {
            base.Pause();

            _speedBeforePause = Speed;
            _shootingBeforePause = Shooting;

            Speed = 0f;
            Shooting = false;
        }

        public override void Unpause()
        {
            base.Unpause();

            Speed = _speedBeforePause;
            Shooting = _shootingBeforePause;
        }

        /// <summary>
        /// Only PressUp activates the right pillar, and only when the segment spans the walls;
        /// Clear and Used = false hide it. Its active state therefore marks a completed paddle.
        /// </summary>
        public bool IsCompleted()
        {
            return _right.gameObject.activeSelf;
        }

        /// <summary>
        /// Starts a new segment. Clear hides everything, then both ends are set to the flattened
        /// point, giving a zero-length paddle, and the set sound starts with its parameter at 0.
        /// </summary>
        public void PressDown(Vector3 point)
        {
            if (Rope.IsHitted)
            {
                return;
            }

            Clear();
            point.y = 0f;
            Origin = point;
            End = point;

            // The preview line and sprite show only while the paddle is Used.
            _lineRenderer.enabled = Used;
            _spriteRenderer.enabled = Used;

            Reshape();

            _paddleSetEvent.setParameterValue(OnPaddleSet, 0f);
            _paddleSetEvent.start();
        }

        /// <summary>
        /// Drags End within the length limits and shows the left pillar and any held ball while
        /// drawing.
        /// </summary>
        public void PressMove(Vector3 point)
        {
            if (Rope.IsHitted)
            {
                return;
            }

            point.y = 0;
            End = point;

            _lineRenderer.enabled = Used;
            _spriteRenderer.enabled = Used;

            _left.gameObject.SetActive(true);

            if (Ball != null)
            {
                Ball.gameObject.SetActive(true);
            }

            Reshape();
        }

        /// <summary>
        /// Completes drawing unless the rope is locked out by a hit or the paddle is already
        /// completed.
        /// </summary>
        public void FinishDraw()
        {
            if (Rope.IsHitted || IsCompleted())
            {
                return;
            }

            PressUp();
        }

        /// <summary>
        /// Hides the preview, then keeps the paddle only if it is Used and longer than 0.05. Its
        /// left end must also lie left of the right wall's inner face, and its right end right of
        /// the left wall's inner face. The statistic callback at the end runs on every call,
        /// whether or not the paddle was kept.
        /// </summary>
        public void PressUp()
        {
            _lineRenderer.enabled = false;
            _spriteRenderer.enabled = false;

            var bounds = Level.LeftWallBounds;
            var leftWallMax = bounds.max.x;
            bounds = Level.RightWallBounds;
            var rightWallMin = bounds.min.x;

            // p1 is the leftmost end and p2 the rightmost, whichever way the segment was drawn.
            var p1 = Origin.x <= End.x ? Origin : End;
            var p2 = Origin.x > End.x ? Origin : End;

            var rope = Used && p1.x < rightWallMin && p2.x > leftWallMax && Math.Abs(Length) > 0.05f;

            Rope.gameObject.SetActive(rope);
            _left.gameObject.SetActive(rope);
            _right.gameObject.SetActive(rope);

            if (!rope)
            {
                _paddleCollider.Hide();
            }
            _paddleSetEvent.setParameterValue(OnPaddleSet, 1f);

            if (Ball != null)
            {
                Ball.gameObject.SetActive(rope);
            }

            Reshape();

            // A kept paddle is clipped to the wall faces, with the crossing z found by
            // interpolating along the segment. Example: p1 (-2,0,0), p2 (8,0,10) and the left wall
            // face at x 0 give t = 2/10 = 0.2, so p1 becomes (0,0,2).
            if (IsCompleted())
            {
                var xRange = p2.x - p1.x;

                if (p1.x < leftWallMax)
                {
                    var x = leftWallMax;
                    p1 = new Vector3(x, p1.y, Mathf.Lerp(p1.z, p2.z, xRange == 0f ? 0f : (x - p1.x) / xRange));
                }

                if (p2.x > rightWallMin)
                {
                    var x = rightWallMin;
                    p2 = new Vector3(x, p2.y, Mathf.Lerp(p1.z, p2.z, xRange == 0f ? 0f : (x - p1.x) / (p2.x - p1.x)));
                }

                // Reassigns the clipped points so Origin stays on the end the drawing started
                // from.
                if (Origin.x <= End.x)
                { 
                    Origin = p1;
                    End = p2; 
                }
                else
                {
                    Origin = p2;
                    End = p1;
                }

                // Clipping can shorten the paddle, so it is extended from Origin back to
                // MinLength.
                if (Length < MinLength)
                {
                    End = Origin + (End - Origin).normalized * MinLength;
                }

                Reshape();

                // A sticky paddle holding a sleeping ball releases it once the new paddle is in
                // place.
                if (Sticky && Ball != null && Ball.Sleeping)
                {
                    UnstickBall();
                }
            }

            // Plays the rope's init animation on the default animator, or on the shooting one if
            // only that one is initialized.
            if (Rope.DefaultRopeAnimator.isInitialized)
            {
                Rope.DefaultRopeAnimator.SetTrigger(AnimatorTriggerRopeInit);
            }
            else if (Rope.ShootingRopeAnimator.isInitialized)
            {
                Rope.ShootingRopeAnimator.SetTrigger(AnimatorTriggerRopeInit);
            }

            Level.LevelStatistic.OnPaddleCompleted();
        }

        /// <summary>
        /// Launches a held ball perpendicular to the paddle and releases it, using (-dz, 0, dx) for
        /// a paddle vector (dx, dz); a paddle along +x launches toward +z. Does nothing unless the
        /// paddle is sticky and holds a used, sleeping ball.
        /// </summary>
        public void UnstickBall()
        {
            
            if (!Sticky || Ball == null || !Ball.Used || !Ball.Sleeping)
            {
                return;
            }

            Ball.gameObject.SetActive(true);

            StickyPaddleFlash = false;

            var bounds = Level.LeftWallBounds;
            var leftWallMax = bounds.max.x;
            bounds = Level.RightWallBounds;
            var rightWallMin = bounds.min.x;
            bounds = Level.BottomWallBounds;
            var bottomWallMax = bounds.max.z;

            var ballPosition = Ball.Position;
            var paddleDirection = End - Origin;

            var ballDirection = Ball.Direction;
            ballDirection.x = -paddleDirection.z;
            ballDirection.y = 0f;
            ballDirection.z = paddleDirection.x;
            ballDirection.Normalize();

            // The ball's bounds are stepped out of the paddle collider in at most 10 iterations.
            // Each step is 2 * Radius / offsetCount, and the count shrinks, so steps grow from 0.2
            // to 2 radii. Positions are kept a radius plus 1 inside the side and bottom walls.
            var offsetCount = 10;

            // Bounds is a struct, so moving ballBounds.center below tests each candidate position
            // without moving the collider.
            var ballBounds = Ball.GetComponent<SphereCollider>().bounds;

            while (ballBounds.Intersects(_paddleCollider.BoxCollider.bounds))
            {
                ballPosition += ballDirection * (Ball.Radius * 2 / offsetCount);

                if (ballPosition.x - Ball.Radius <= leftWallMax)
                {
                    ballPosition.x = leftWallMax + Ball.Radius + 1;
                }
                else if(ballPosition.x + Ball.Radius >= rightWallMin)
                {
                    ballPosition.x = rightWallMin - Ball.Radius - 1;
                }

                if (ballPosition.z - Ball.Radius <= bottomWallMax)
                {
                    ballPosition.z = bottomWallMax + Ball.Radius + 1;
                }

                ballBounds.center = ballPosition;

                offsetCount--;

                if (offsetCount <= 0)
                {
                    break;
                }
            }

            Ball.Unstick(ballPosition, ballDirection);

            // Clearing the reference lets SetBall accept another ball.
            Ball = null;
        }

        /// <summary>
        /// Plays the rope hit animation on the default animator when the paddle is neither sticky
        /// nor shooting, and on the shooting animator when shooting; a sticky-only paddle plays
        /// none.
        /// </summary>
        public void HandleCollisionExit(Ball ball)
        {
            if (!Sticky && !Shooting)
            {
                Rope.DefaultRopeAnimator.SetTrigger(AnimatorTriggerRopeHit);
            }
            else if (Shooting)
            {
                Rope.ShootingRopeAnimator.SetTrigger(AnimatorTriggerRopeHit);
            }
        }

        /// <summary>
        /// Restores the length limits and ball speed multiplier from the inspector defaults and
        /// shows the collider. MinLength is set before MaxLength so the max is clamped against the
        /// new min.
        /// </summary>
        private void Reset()
        {
            MinLength = _minLengthDefault;
            MaxLength = _maxLengthDefault;
            BallSpeedMultiplier = _ballSpeedMultiplierDefault;

            _paddleCollider.Show();
        }

        /// <summary>
        /// Creates the two FMOD event instances once; Clear and OnDisable stop them, and PressDown
        /// and Update start them.
        /// </summary>
        private void Awake()
        {
            _paddleSetEvent = RuntimeManager.CreateInstance(_paddleSet);
            _paddleFaleEvent = RuntimeManager.CreateInstance(_paddleFail);
            
            Origin = Vector3.zero;
            End = Vector3.zero;

            Clear();
        }

        private void Start()
        {
            // A skill hit locks the rope out: Used, PressDown, PressMove and FinishDraw are
            // ignored, and the collider stays hidden until Update's countdown of
            // _hitPaddleTimeDelay seconds ends.
            _paddleCollider.OnHitBySkill += () =>

            {
                Rope.IsHitted = true;

                _paddleCollider.Hide();
                _delay = _hitPaddleTimeDelay;
            };

            Reset();
        }

        private void Update()
        {
            if (Rope.IsHitted)
            {
                // The countdown pauses with the level; when it reaches zero the rope is restored
                // and the collider shown again.
                if (_delay > 0 && !Level.Paused)
                {
                    _delay -= Time.deltaTime;
                    if (_delay <= 0)
                    {
                        Rope.IsHitted = false;
                        _paddleCollider.Show();
                    }
                }
            }

            if (Used)
            {
                Reshape();
            }

            // A completed paddle with positive speed moves by its velocity each frame and starts
            // the fail sound whenever it is not already playing.
            if (IsCompleted() && Speed > 0f)
            {
                transform.position -= _velocity * Time.deltaTime;

                _paddleFaleEvent.getPlaybackState(out var playbackState);

                if (playbackState != PLAYBACK_STATE.PLAYING)
                {
                    _paddleFaleEvent.start();
                }
            }

            // From here on, a held sleeping ball is pinned each frame to the paddle's midpoint,
            // offset one radius along the same normal UnstickBall launches along.
            if (Ball == null || !Ball.Used || !Ball.Sleeping)
            {
                return;
            }

            var center = (Origin + End) / 2f;
            center.y = Ball.Position.y;

            // The swaps build (-dz, 0, dx) from (dx, dy, dz), using y as scratch space.
            var normal = End - Origin;
            normal.y = normal.x;
            normal.x = -normal.z;
            normal.z = normal.y;
            normal.y = 0f;
            normal.Normalize();

            Ball.Position = center + normal * Ball.Radius;
        }

        /// <summary>
        /// Stops either FMOD event if it is still playing when the component is disabled.
        /// </summary>
        private void OnDisable()
        {
            _paddleSetEvent.getPlaybackState(out var plstate);

            if (plstate == PLAYBACK_STATE.PLAYING)
            {
                _paddleSetEvent.stop(STOP_MODE.IMMEDIATE);
            }

            _paddleFaleEvent.getPlaybackState(out plstate);

            if (plstate == PLAYBACK_STATE.PLAYING)
            {
                _paddleFaleEvent.stop(STOP_MODE.IMMEDIATE);
            }
        }


        /// <summary>
        /// Hides the preview, zeroes both ends and deactivates the pillars and rope, so IsCompleted
        /// is false afterwards.
        /// </summary>
        private void Clear()
        {
            _lineRenderer.enabled = false;
            _spriteRenderer.enabled = false;

            Origin = Vector3.zero;
            End = Vector3.zero;

            _lineRenderer.SetPosition(0, Origin);
            _lineRenderer.SetPosition(1, Origin);

            _lineRenderer.material.mainTextureScale = new Vector2(0f, 1f);

            _left.gameObject.SetActive(false);
            _right.gameObject.SetActive(false);
            Rope.gameObject.SetActive(false);
            
            _paddleSetEvent.getPlaybackState(out var plstate);

            if (plstate != PLAYBACK_STATE.PLAYING)
            {
                _paddleSetEvent.stop(STOP_MODE.IMMEDIATE);
            }

            _paddleFaleEvent.getPlaybackState(out plstate);

            if (plstate != PLAYBACK_STATE.PLAYING)
            {
                _paddleFaleEvent.stop(STOP_MODE.IMMEDIATE);
            }
        }

        /// <summary>
        /// Fits every visual to Origin and End, but only when they are marked dirty.
        /// </summary>
        private void Reshape()
        {
            if (!_hasPositionChanged)
            {
                return;
            }

            var center = (Origin + End) / 2f;
            center.y = Rope.transform.position.y;
            Rope.transform.position = center;
            // Yaw is -atan2(dz, dx) in degrees because a positive Unity Y rotation turns +x toward
            // -z. For a segment along +z, atan2 gives 90, so the rotation is -90 and the rope's x
            // axis points along +z.
            Rope.transform.eulerAngles = new Vector3(0f, Mathf.Atan2(End.z - Origin.z, End.x - Origin.x) * -Mathf.Rad2Deg,
                0f);
            // The rope spans Length + 1 along its x axis; the collider copies its position,
            // rotation and scale so hits match the rope.
            Rope.transform.localScale = new Vector3(Length + 1, Rope.transform.localScale.y, Rope.transform.localScale.z);
            _paddleCollider.transform.position = Rope.transform.position;
            _paddleCollider.transform.eulerAngles = Rope.transform.eulerAngles;
            _paddleCollider.transform.localScale = Rope.transform.localScale;
            _left.transform.position = new Vector3(Origin.x, _left.transform.position.y, Origin.z);
            _right.transform.position = new Vector3(End.x, _right.transform.position.y, End.z);
            _lineRenderer.SetPosition(0, Origin);
            _lineRenderer.SetPosition(1, End);
            // The texture repeats once per unit of length along the line.
            _lineRenderer.material.mainTextureScale = new Vector2(Length, 1f);
            _spriteRenderer.transform.position = _left.transform.position;

            _hasPositionChanged = false;
        }

        /// <summary>
        /// Accepts a ball only when the paddle is sticky and either nothing is held or the same
        /// ball is offered again. With ball A held, SetBall(A) returns true and SetBall(B) returns
        /// false.
        /// </summary>
        public bool SetBall(Ball ball)
        {
            if (!Sticky || Ball != null && Ball != ball)
            {
                return false;
            }

            Ball = ball;

            return true;
        }

        public bool ContainsBall()
        {
            return Ball != null;
        }
    }
}
