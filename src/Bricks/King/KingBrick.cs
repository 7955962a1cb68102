/*
 * Runs the king boss brick as a queue of pending actions. The queue is a SortedList keyed by
 * priority, and Update always takes the smallest key. Update counts down the timers, queues fog
 * and brick recovery once the config allows them, refills the queue when it is empty, and
 * activates the chosen action. Skills report start, wait and end through shared handlers. These
 * pause movement and hold CurrentState at Wait until the skill ends, which restores None and sets
 * a refresh delay. Animator events and level phase changes switch the move behaviour's IsPause. At
 * zero health the king damages every brick and hides its view after the death animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.BrickSkills;
using Welvalin.Shared.Utils;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Bricks.King
{
    public class KingBrick : Brick
    {
        [SerializeField] private KingMoveBehaviour _moveBehaviour;
        [SerializeField] private KingJumpBehaviour _kingJumpBehaviour;

        /// <summary>
        /// Remembers the last move side that was queued, so GenerateMoving never queues the same
        /// side twice in a row. OnEnable leaves it at None, so the first pick is always accepted.
        /// </summary>
        [SerializeField] private State _lastMoveState = State.MoveCenter;

        /// <summary>
        /// Holds pending actions by priority, run smallest key first: 1 move, 1.25 fog, 1.5 brick
        /// recovery, 2 jump or super hit, 3 super hit after a jump, 4 move back, 5 antibonus, 10
        /// idle. Each key can hold only one entry at a time.
        /// </summary>
        private readonly SortedList<float, State> _statesList = new SortedList<float, State>();
        private KingBrickAnimator _kingBrickAnimator;

        [Header("Skils")] [SerializeField] private SpownBonusesSkillBase _antibonusesSkill;
        [SerializeField] private SuperHitSkill _superHitSkill;
        [SerializeField] private BricksRecoverySkill _bricksRecoverySkill;
        [SerializeField] private FogSkill _fogSkill;

        [SerializeField] private State _currentState;
        /// <summary>
        /// Set when a jump finishes and cleared by MoveBack, so the king walks back along the jump
        /// path only after a jump has ended.
        /// </summary>
        private bool _isJumped;

        /// <summary>
        /// Stays true from the moment a fog entry is queued until the fog skill is activated, which
        /// keeps a second fog entry out of the queue.
        /// </summary>
        [SerializeField] private bool _isFogAdded;
        [SerializeField] private bool _isBricksRecoveryAdded;

        /// <summary>
        /// Seconds before the next queued entry may be taken. It is set from the random refresh
        /// delay after a skill, or from the idle delay.
        /// </summary>
        [SerializeField] private float _delay;
        /// <summary>
        /// Fog cooldown. It restarts when fog is queued, not when fog is activated.
        /// </summary>
        [SerializeField] private float _fogTime;
        [SerializeField] private float _bricksRecoveryTime;
        private KingBrickConfig _kingBrickConfig;

        private State CurrentState
        {
            get => _currentState;
            set => _currentState = value;
        }

        /// <summary>
        /// Looks up the sibling KingBrickConfig on first use and caches it.
        /// </summary>
        public KingBrickConfig Config =>  _kingBrickConfig ?? (_kingBrickConfig = GetComponent<KingBrickConfig>());

        public override int Health
        {
            get => base.Health;
            // Every health change, through this setter, enqueues a message that carries the new
            // value.
            protected set
            {
                base.Health = value;
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new KingBrickHealthChangedMessage(Health));
            }
        }

        public float SpeedMin
        {
            set => KingMoveBehaviour.SpeedMin = value;
        }

        public float SpeedMax
        {
            set => KingMoveBehaviour.SpeedMax = value;
        }

        public Vector3 LeftPosition
        {
            get => KingMoveBehaviour.LeftPosition;
            set => KingMoveBehaviour.LeftPosition = value;
        }

        public Vector3 RightPosition
        {
            get => KingMoveBehaviour.RightPosition;
            set => KingMoveBehaviour.RightPosition = value;
        }

        protected override BrickCategory Category => BrickCategory.King;

        public KingBrickAnimator KingBrickAnimator => _kingBrickAnimator ?? (_kingBrickAnimator = (KingBrickAnimator)BrickAnimator);

        public KingMoveBehaviour KingMoveBehaviour => _moveBehaviour;
        public KingJumpBehaviour KingJumpBehaviour => _kingJumpBehaviour;
        public FogSkill FogSkill { get => _fogSkill; set => _fogSkill = value; }
        public BricksRecoverySkill BricksRecoverySkill => _bricksRecoverySkill;

        /// <summary>
        /// Does nothing once the king is dead. Otherwise it plays the ball-lost animation and
        /// pauses movement until OnLaughtAnimationEnd fires.
        /// </summary>
        public void Laught()
        {
            if (Health <= 0) return;
            KingBrickAnimator.SetAnimation(BrickAnimator.BrickAnimationType.BallLoose);
            KingMoveBehaviour.IsPause = true;
        }

        /// <summary>
        /// Does nothing once the king is dead. Otherwise it pauses movement until
        /// OnAngerAnimationEnd fires.
        /// </summary>
        public void Anger()
        {
            if (Health <= 0) return;
            KingBrickAnimator.Anger();
            KingMoveBehaviour.IsPause = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _delay = 0f;
            _lastMoveState = State.MoveCenter;
            _lastMoveState = State.None;
            // Subscriptions made here tie movement pausing to level and animator events. Shake
            // start and stop are forwarded to the level's shake controller.
            Level.OnBallDied += ball => { KingMoveBehaviour.IsPause = true; };
            KingBrickAnimator.OnStartShakeCamera += () => { Level.ShakeController.StartPlayShake(); };
            KingBrickAnimator.OnEndShakeCamera += () => { Level.ShakeController.StopPlayShake(); };
            // After the hit animation, movement resumes, and the super hit skill fires if the
            // animator has flagged it.
            KingBrickAnimator.OnDamageAnimationEnd += () =>
            {
                KingMoveBehaviour.IsPause = false;

                if (KingBrickAnimator.IsSupperHitSkill)
                {
                    _superHitSkill.Activate();
                }
            };
            KingBrickAnimator.OnAngerAnimationEnd += () =>
            {
                KingMoveBehaviour.IsPause = false;
                // A jump keeps its state, so the anger reaction does not cancel it. Any other
                // state goes back to None, and the queue resumes.
                if (_currentState != State.Jump)
                {
                    _currentState = State.None;
                }
            };
            KingBrickAnimator.OnLaughtAnimationEnd += () => { KingMoveBehaviour.IsPause = false; };
            OnDamaged += brick => { KingMoveBehaviour.IsPause = true; };
            // Only the Game phase unpauses movement. BallDied and Win pause it, and other phases
            // leave it as it is.
            Level.OnLevelPhaseChanged += phase =>
            {
                switch (phase)
                {
                    case LevelPhase.Game:
                        KingMoveBehaviour.IsPause = false;
                        break;
                    case LevelPhase.BallDied:
                    case LevelPhase.Win:
                        KingMoveBehaviour.IsPause = true;
                        break;
                }
            };
            KingMoveBehaviour.Init(KingBrickAnimator);
            KingJumpBehaviour.Init(this);
            // Marks the jump as done, so a queued MoveBack will act, and frees the dispatcher.
            KingJumpBehaviour.OnEnd += () =>
            {
                _isJumped = true;
                CurrentState = State.None;
            };
            // All skills share the same start and end handlers. Only the antibonus skill reports
            // OnWaitNext, which lets the king move between its spawns.
            _antibonusesSkill.Init(this);
            _antibonusesSkill.OnStart += OnSkillStart;
            _antibonusesSkill.OnWaitNext += OnSkillWaitNext;
            _antibonusesSkill.OnEnd += OnSkillEnd;
            _superHitSkill.Init(this);
            _superHitSkill.OnStart += OnSkillStart;
            _superHitSkill.OnEnd += OnSkillEnd;
            _bricksRecoverySkill.Init(this);
            _bricksRecoverySkill.OnStart += OnSkillStart;
            _bricksRecoverySkill.OnEnd += OnSkillEnd;
            _fogSkill.Init(this);
            _fogSkill.OnStart += OnSkillStart;
            _fogSkill.OnEnd += OnSkillEnd;
        }

        /// <summary>
        /// Pauses movement and sets Wait, so Update stops dispatching while a skill runs.
        /// </summary>
        private void OnSkillStart()
        {
            KingMoveBehaviour.IsPause = true;
            CurrentState = State.Wait;
        }

        /// <summary>
        /// Lets the king move again while keeping Wait, so no new action starts mid-skill.
        /// </summary>
        private void OnSkillWaitNext()
        {
            KingMoveBehaviour.IsPause = false;
            CurrentState = State.Wait;
        }

        private void OnSkillEnd()
        {
            KingMoveBehaviour.IsPause = false;
            // During a jump, or while the jump behaviour is still moving, the state is left alone.
            // The jump's OnEnd handler resets it instead.
            if (!(CurrentState == State.Jump || _kingJumpBehaviour.IsMove))
            {
                CurrentState = State.None;
            }

            // Random delay between MinRefreshTime and MaxRefreshTime before the next queued entry
            // runs.
            _delay = Config.RefreshTimeDelay;
        }

        private void Update()
        {
            // Nothing runs outside the Game phase or after death, and the timers freeze too.
            if (Level.LevelPhase != LevelPhase.Game || Health <= 0) return;
            if (_delay > 0f)
                _delay -= Time.deltaTime;
            if (_fogTime > 0f)
                _fogTime -= Time.deltaTime;
            if (_bricksRecoveryTime > 0f)
                _bricksRecoveryTime -= Time.deltaTime;
            
            // The timers keep counting during Wait, but nothing is scheduled or dispatched.
            if(CurrentState== State.Wait) return;
            
            // Fog gets queued when the config allows it, no fog entry is pending, and the cooldown
            // has run out.
            if (Config.IsCanUseFog && !_isFogAdded && _fogTime <= 0f)
            {
                _isFogAdded = true;
                _statesList.Add(1.25f, State.FogSkill);
                var random = new System.Random();
                // Picks a random area from the config list, or -1 when the list is null or empty.
                // The upper bound of System.Random.Next is exclusive.
                _fogSkill.NextAreaId = _kingBrickConfig.FogAreaIds == null || _kingBrickConfig.FogAreaIds.Length <= 0 ? -1 : _kingBrickConfig.FogAreaIds[random.Next(0, _kingBrickConfig.FogAreaIds.Length)];
                _fogTime = Config.FogDelay;
            }

            // Same scheduling pattern as fog, for brick recovery at key 1.5.
            if (Config.IsCanUseBricksRecovery && !_isBricksRecoveryAdded && _bricksRecoveryTime <= 0f)
            {
                _isBricksRecoveryAdded = true;
                var random = new System.Random();
                _bricksRecoverySkill.NextAreaId = _kingBrickConfig.BrickRecoveryAreaIds[random.Next(0, _kingBrickConfig.BrickRecoveryAreaIds.Length)];
                _statesList.Add(1.5f, State.RecoveryBricksSkill);
                _bricksRecoveryTime = Config.BricksRecoveryDelay;
            }
            
            // The queue is not read while a jump is in progress.
            if (KingJumpBehaviour.IsMove) return;
            // Example: with {1 MoveLeft, 2 Jump, 3 SupperHitSkill, 4 MoveBack}, MoveLeft is taken
            // first. The next allowed frame takes Jump, and so on, one entry per frame.
            if (CurrentState == State.None && _delay <= 0f)
            {
                if (_statesList.Any())
                {
                    var pair = _statesList.First();
                    _statesList.Remove(pair.Key);
                    switch (pair.Value)
                    {
                        // Move entries start movement and return without changing CurrentState.
                        // This leaves it at None, so the next entry can be taken on a later frame.
                        case State.MoveLeft:
                            KingMoveBehaviour.MoveToLeft();
                            return;
                        case State.MoveCenter:
                            KingMoveBehaviour.MoveToCenter();
                            return;
                        case State.MoveRight:
                            KingMoveBehaviour.MoveToRight();
                            return;
                        case State.MoveBack:
                            // Without a finished jump, the MoveBack entry is removed and has no
                            // effect.
                            if (_isJumped)
                            {
                                KingMoveBehaviour.MoveBack(KingJumpBehaviour.LastPath);
                                _isJumped = false;
                            }

                            return;
                        case State.Idle:
                            // Idle holds the queue for a random IdleDelay. The check at the end of
                            // Update returns the state to None when the delay runs out.
                            _delay = Config.IdleDelay;
                            CurrentState = pair.Value;
                            break;
                        case State.Jump:
                        case State.AntibonusSkill:
                        case State.SupperHitSkill:
                        case State.RecoveryBricksSkill:
                        case State.FogSkill:
                            CurrentState = pair.Value;
                            break;
                    }
                }
                else
                {
                    // An empty queue is refilled here. The new entries are taken on later frames.
                    GenerateStates();
                }
            }

            // Antibonus and super hit are activated each frame while the state keeps that value.
            // OnSkillStart moves the state to Wait. Fog and recovery are also guarded by
            // IsPlaying.
            if (CurrentState != State.Wait && CurrentState != State.Idle)
            {
                if (CurrentState == State.AntibonusSkill)
                {
                        _antibonusesSkill.Activate();
                }
                else if (CurrentState == State.SupperHitSkill)
                {
                    _superHitSkill.Activate();
                }
                else if (CurrentState == State.FogSkill)
                {
                    if (!FogSkill.IsPlaying)
                    {
                        // Clearing the flag lets Update queue the next fog once _fogTime runs out.
                        _isFogAdded = false;
                        FogSkill.Activate();
                    }
                }
                else if (CurrentState == State.RecoveryBricksSkill)
                {
                    if (!_bricksRecoverySkill.IsPlaying)
                    { 
                        _isBricksRecoveryAdded = false;
                        _bricksRecoverySkill.Activate();
                    }
                }
                else if(CurrentState == State.Jump && !KingMoveBehaviour.IsMove)
                {
                    _isJumped = false;
                    _kingJumpBehaviour.Jump();
                    CurrentState = State.Wait;
                }
            }

            if (CurrentState == State.Idle && _delay <= 0f)
            {
                CurrentState = State.None;
            }
        }

        private void GenerateStates()
        {
            // A move is queued only when the king is standing still.
            if (!KingMoveBehaviour.IsMove)
            {
                GenerateMoving();
            }

            GenerateSkils();
            // Adds Idle at a 50% chance. The ContainsKey check avoids the exception SortedList.Add
            // throws on a duplicate key.
            if (UnityEngine.Random.value > 0.5f && !_statesList.ContainsKey(10f))
                _statesList.Add(10f, State.Idle);
        }

        private void GenerateMoving()
        {
            var state = _lastMoveState;
            do
            {
                // The int overload of Range excludes its upper bound, so this yields 0, 1 or 2.
                // The loop repeats until the side differs from the last one.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        state = State.MoveLeft;
                        break;
                    case 1:
                        state = State.MoveCenter;
                        break;
                    case 2:
                        state = State.MoveRight;
                        break;
                }
            } while (state == _lastMoveState);

            _lastMoveState = state;
            _statesList.Add(1f, state);
        }

        private void GenerateSkils()
        {
            float value;
            // UnityEngine.Random.value can return 0 or 1. The loop leaves a value in the range (0,
            // 1].
            do
            {
                value = UnityEngine.Random.value;
            } while (value <= 0f);

            // Each weight is a range [x, y] on the random value. The ranges are checked in order
            // (jump, super hit, antibonus), and the first match wins. If the jump range matches
            // but there are no jump positions, nothing is queued.
            if (Config.JumpWeight.x <= value && value <= Config.JumpWeight.y)
            {
                if (KingJumpBehaviour.IsHaveJumpPositions())
                {
                    // A jump queues a chain: the jump, then a super hit, then a walk back along
                    // the jump path.
                    _statesList.Add(2f, State.Jump);
                    _statesList.Add(3f, State.SupperHitSkill);
                    _statesList.Add(4f, State.MoveBack);
                    // Shrinks the jump range, so repeated jumps become less likely. See
                    // UpdateJumpWeight.
                    Config.UpdateJumpWeight();
                }
            }
            else if (Config.SuperHitSkillWeight.x <= value && value <= Config.SuperHitSkillWeight.y)
            {
                _statesList.Add(2f, State.SupperHitSkill);
                Config.UpdateSuperHitWeight();
            }
            else if (Config.AntibonusSkillWeight.x <= value && value <= Config.AntibonusSkillWeight.y)
            {
                _statesList.Add(5f, State.AntibonusSkill);
                Config.UpdateAntibonusSkillWeight();
            }
            else
            {
                // A value outside every range queues an idle pause.
                _statesList.Add(10f, State.Idle);
            }
        }

        protected override void DamageHandle(int prevHealth)
        {
            base.DamageHandle(prevHealth);
            // The cleanup below runs only when this hit brings health to zero or below.
            if (Health > 0) return;
            foreach (var brick in Level.GetBricks())
            {
                // Passes 1000 damage and true to CauseDamage for every brick the level returns.
                brick.CauseDamage(1000, true);
            }

            // Stops brick recovery and turns off the global fog, so neither outlives the king.
            _bricksRecoverySkill.Break();
            Arkanoid.FogController.Instance.Inactivate();
        }

        /// <summary>
        /// Announces the destruction, stops movement, turns off the collider and starts the death
        /// animation. The view is hidden later, in DeathHandler.
        /// </summary>
        protected override IEnumerator DefferedBrickDestroy()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new BrickDestroyedMessage(Category));
            KingMoveBehaviour.IsMove = false;
            Collider.enabled = false;
            KingBrickAnimator.PlayeWithDelay(BrickAnimator.Die);
            KingBrickAnimator.OnDeathAnimationEnd += DeathHandler;
            yield return 0;
        }

        private void DeathHandler()
        {
            // Unsubscribes first, so the handler runs only once per death.
            KingBrickAnimator.OnDeathAnimationEnd -= DeathHandler;
            View.gameObject.SetActive(false);
        }
    }
}
