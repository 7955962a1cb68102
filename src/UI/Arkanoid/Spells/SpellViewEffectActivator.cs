/*
 * Selects the linked spell view once per enable, either when few bricks remain or, with three or
 * fewer balls left, when brick damage slows down after a delay. Brick OnDamaged events, the
 * BrickDestroyed message and level phase changes feed a small state machine that Update advances
 * each frame. Events only start transitions; the timers and the hit window run in Update. Reaching
 * Done stops everything until OnEnable resets the state.
 */
using System;
using Welvalin.App;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class SpellViewEffectActivator : MonoBehaviour
    {
        [SerializeField] private SpellView _spellView;

        private WaitingState _waitingState;
        private Welvalin.Arkanoid.Level _level;
        /// <summary>
        /// Counts OnDamaged events, but only while in LowHitrate; it is cleared at the start of
        /// each check window.
        /// </summary>
        private int _hintCount;

        private float _spellActivateEffectTimer;
        /// <summary>
        /// Delay before hit counting starts: the long one when exactly two balls are left, the
        /// short one otherwise.
        /// </summary>
        [SerializeField] private float _spellActivateEffectLongDelay = 10;
        [SerializeField] private float _spellActivateEffectShortDelay = 5;
        /// <summary>
        /// At or below this many remaining bricks the effect activates at once, skipping the delay.
        /// </summary>
        [SerializeField] private int _activationBricksCount = 6;

        [SerializeField] private float _checkHitPeriod = 2;
        [SerializeField] private int _maxHitCount = 5;
        /// <summary>
        /// Overwritten by StartHitCounting before it is first read.
        /// </summary>
        private float _checkHitTimer = 2;

        private enum WaitingState
        {
            InitialState,
            Delay,
            LowHitrate,
            Done
        }

        /// <summary>
        /// Runs after Awake, so _level is already set; re-enabling resets the state and lets the
        /// effect fire again.
        /// </summary>
        private void OnEnable()
        {
            foreach (var brick in _level.GetBricks())
            {
                brick.OnDamaged += OnBrickDamage;
            }
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.BrickDestroyed,
                BrickDestroyedHandler,
                ListenerPriority.MiddleLevel
            );
            _level.OnLevelPhaseChanged += OnGamePhasedChanged;

            _waitingState = WaitingState.InitialState;
        }

        private void OnDisable()
        {
            foreach (var brick in _level.GetBricks())
            {
                brick.OnDamaged -= OnBrickDamage;
            }
            // Skips removal when no MessagingSystem instance exists at disable time.
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.BrickDestroyed,
                    BrickDestroyedHandler,
                    ListenerPriority.MiddleLevel
                );
            }

            _level.OnLevelPhaseChanged -= OnGamePhasedChanged;
        }

        private void Awake()
        {
            _level = _spellView.Level;
        }

        private void Update()
        {
            switch (_waitingState)
            {
                case WaitingState.InitialState:
                    break;

                case WaitingState.Delay:

                    _spellActivateEffectTimer -= Time.deltaTime;
                    if (_spellActivateEffectTimer <= 0)
                    {
                        StartHitCounting();
                    }
                    break;

                case WaitingState.LowHitrate:
                    _checkHitTimer -= Time.deltaTime;
                    if (_checkHitTimer <= 0)
                    {
                        // With the defaults, up to 5 hits within a 2-second window activate the
                        // effect; 6 or more start a fresh window with the count cleared.
                        if (_hintCount <= _maxHitCount)
                        {
                            ActivateEffect();
                        }
                        else
                        {
                            _checkHitTimer = _checkHitPeriod;
                            _hintCount = 0;
                        }
                    }
                    break;
                case WaitingState.Done:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ActivateEffect()
        {

            _spellView.Select(true);
            _waitingState = WaitingState.Done;
        }

        private void OnBrickDamage(Brick brick)
        {
            if (_waitingState != WaitingState.LowHitrate)
            {
                return;
            }
            _hintCount++;
        }

        private bool BrickDestroyedHandler(IMessage message)
        {
            CheckPossibleStateTransition();
            return false;
        }

        private void OnGamePhasedChanged(LevelPhase levelPhase)
        {
            // Only entering the Game phase triggers a check.
            if (levelPhase != LevelPhase.Game)
            {
                return;
            }

            CheckPossibleStateTransition();
        }

        private void CheckPossibleStateTransition()
        {
            // Done is terminal, so later brick events and phase changes cannot restart the delay.
            if (_waitingState == WaitingState.Done)
            {
                return;
            }

            // Brick count takes priority over the ball rule: with 6 or fewer bricks the effect
            // fires even if many balls remain.
            if (_level.GetBricks().Length <= _activationBricksCount)
            {
                ActivateEffect();
            }
            else if (_level.BallsLeft <= 3)
            {
                // Each destroyed brick re-enters Delay and restarts the timer, even from
                // LowHitrate, so hit counting begins only after a full delay with no brick
                // destroyed.
                _waitingState = WaitingState.Delay;

                // For example, 2 balls left gives 10 seconds, while 3 or 1 gives 5 with the
                // defaults.
                _spellActivateEffectTimer = _level.BallsLeft == 2 ? _spellActivateEffectLongDelay : _spellActivateEffectShortDelay;
            }
        }

        private void StartHitCounting()
        {
            _waitingState = WaitingState.LowHitrate;
            _hintCount = 0;
            _checkHitTimer = _checkHitPeriod;
        }
    }
}
