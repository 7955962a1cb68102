/*
 * Bombing spell button that draws attention with an animator flag and particle bursts. A burst
 * sequence starts when the share of remaining bricks drops to a threshold, when the king brick's
 * health drops to a threshold, or when an idle timer runs out. Only one sequence runs at a time,
 * since a new trigger stops the current one, and the idle timer stands still while any sequence
 * runs. Listeners are added in OnEnable and removed in OnDisable, and the tutorial methods
 * override the CanBeOpened visibility gate set in Awake.
 */
using Welvalin.Arkanoid.UI;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Enums;
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;

using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class BombingSpellController : AbstractSpellController, IGamePhasePanelItem
    {
        [SerializeField]
        private ParticleSystem _particleSystem1;

        [SerializeField]
        private ParticleSystem _particleSystem2;

        /// <summary>
        /// Value is the percentage of the starting bricks at or below which the effect fires.
        /// </summary>
        [SerializeField]
        private Trigger _bricksPercent;
        
        /// <summary>
        /// Value is used as seconds for the idle countdown, not as a percentage.
        /// </summary>
        [SerializeField]
        private Trigger _delayTime;        
        
        /// <summary>
        /// Value is the percentage of the king brick's starting health at or below which the effect
        /// fires.
        /// </summary>
        [SerializeField]
        private Trigger _kingBrickHealth;

        /// <summary>
        /// Seconds between consecutive particle bursts in a sequence.
        /// </summary>
        [SerializeField]
        private float _delay;
        
        [SerializeField]
        private int _emitCount1;
        
        [SerializeField]
        private int _emitCount2;

        [SerializeField] 
        private Animator _animator;

        /// <summary>
        /// Non-null while a burst sequence runs; Update uses it to hold the idle timer.
        /// </summary>
        private Coroutine _coroutine;
        /// <summary>
        /// Brick count captured in Start and used as the percentage denominator.
        /// </summary>
        private int _maxBricksCount;
        private int _maxKingHealth;
        private float _time;
        private bool _isPlay;

        private BaseSpell _spell;
        private static readonly int PlayKey = Animator.StringToHash("Play");

        private bool Play
        {
            set
            {
                // The animator parameter is written only on a real change.
                if (value == _isPlay)
                {
                    return;            
                }

                _isPlay = value;
                _animator.SetBool(PlayKey, _isPlay);
            }
        }

        public override BaseSpell Spell => _spell ?? (_spell = FindObjectOfType<BombingBuff>());
        public bool CanBeOpened { get; private set; }

        public void HideForTutorial()
        {
            CanBeOpened = false;
            Close();
        }

        public void ShowForTutorial()
        {
            CanBeOpened = true;
            Open();
        }

        /// <summary>
        /// Does nothing while CanBeOpened is false, which keeps the button hidden for tutorials or
        /// when spells cannot be shown.
        /// </summary>
        public void Open()
        {
            if (CanBeOpened)
            {
                gameObject.SetActive(true);
                View.Show();
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
            View.Hide();
        }

        private void OnLevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase == LevelPhase.Game)
            {
                // Entering the Game phase restarts the idle countdown.
                _time = _delayTime.Value;
            }
        }

        private bool BrickDestroyedMessageHandler(EventSystem.Messages.IMessage message)
        {
            // With 40 starting bricks and 10 left the share is 25%, so a Value of 30 fires; this
            // check runs on every BrickDestroyed message.
            if (_bricksPercent.Value >= Level.GetBricks().Length * 1.0f / _maxBricksCount * 100.0f)
            {
                ActivateEffects(_bricksPercent);
            }


                return false;
        }

        private bool KingBrickHealthChangedMessageHandler(EventSystem.Messages.IMessage message)
        {
            var messageEx = (KingBrickHealthChangedMessage) message;

            // With starting health 200 and a reported 50 the share is 25%, compared the same way
            // as the brick share.
            if (_kingBrickHealth.Value >= messageEx.Value * 1.0f / _maxKingHealth * 100.0f)
            {
                ActivateEffects(_kingBrickHealth);
            }

            return false;
        }

        private void ActivateEffects(Trigger trigger)
        {
            // A non-repeatable trigger that already fired is ignored, while a repeatable one
            // restarts the sequence each time its condition holds.
            if (trigger.IsTriggerd)
            {
                return;
            }

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            if (!trigger.IsRepeatabel)
            {
                // Marked before the coroutine starts, so even a sequence cut short by another
                // trigger counts as fired.
                trigger.IsTriggerd = true;
            }

            _coroutine = StartCoroutine(RunEffectsAnimation(trigger));
        }

        private IEnumerator RunEffectsAnimation(Trigger trigger)
        {
            // A looped trigger never leaves this loop on its own; only another trigger or
            // OnDisable stops it, and _coroutine stays set, so the idle timer stays frozen
            // meanwhile.
            if (trigger.IsLooped)
            {
                while (true)
                {
                    Play = true;
                    _particleSystem1.Emit(_emitCount1);
                    _particleSystem2.Emit(_emitCount2);

                    yield return new WaitForSeconds(_delay);
                }
            }

            // With Count 3 and _delay 0.5 the bursts come at 0, 0.5 and 1.0 s and the sequence
            // ends at 1.5 s.
            for (int i = 0; i < trigger.Count; i++)
            {
                Play = true;
                _particleSystem1.Emit(_emitCount1);
                _particleSystem2.Emit(_emitCount2);

                yield return new WaitForSeconds(_delay);
            }

            Play = false;
            // Clearing the handle lets Update resume the idle countdown.
            _coroutine = null;
        }

        #region Unity API

        protected override void Awake()
        {
            base.Awake();

            // Initial visibility comes from MapManager; the tutorial methods can override it
            // later.
            CanBeOpened = MapManager.CanShowSpells();
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += OnLevelPhaseChanged;

            MonoSingleton<MessagingSystem>.Instance.AddListener(EventSystem.Messages.MessageType.BrickDestroyed, BrickDestroyedMessageHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(EventSystem.Messages.MessageType.KingBrickHealthChanged, KingBrickHealthChangedMessageHandler, ListenerPriority.MiddleLevel);
        }

        protected void Start()
        {
            _maxBricksCount = Level.GetBricks().Length;
            _time = _delayTime.Value;

            // With no brick tagged KingBrick, _maxKingHealth stays 0.
            var kingBrick = Level.GetBricks().FirstOrDefault(b => b.gameObject.CompareTag("KingBrick"));

            if (kingBrick != null)
            {
                _maxKingHealth = kingBrick.Health;
            }
        }

        private void Update()
        {
            if (_coroutine != null)
            {
                return;
            }

            // Counts down whenever no sequence runs, whatever the level phase; when it reaches
            // zero it is refilled and the _delayTime trigger fires.
            _time -= Time.deltaTime;

            if (_time <= 0)
            {
                _time = _delayTime.Value;
                ActivateEffects(_delayTime);
            }
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= OnLevelPhaseChanged;
            
            // Listener removal is skipped when the singleton instance is null.
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(EventSystem.Messages.MessageType.BrickDestroyed, BrickDestroyedMessageHandler, ListenerPriority.MiddleLevel);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(EventSystem.Messages.MessageType.KingBrickHealthChanged, KingBrickHealthChangedMessageHandler, ListenerPriority.MiddleLevel);
            }
            
            StopAllCoroutines();
            // StopAllCoroutines does not clear the handle, so it is reset here to let the timer
            // run after the object is enabled again.
            _coroutine = null;
        }

        #endregion

        /// <summary>
        /// Value, Count, IsLooped and IsRepeatabel are set in the inspector; IsTriggerd is an
        /// auto-property, so Unity does not serialize it and it lives only at runtime.
        /// </summary>
        [Serializable]
        private class Trigger
        {
            [Range(0.0f, 100.0f)]
            public float Value;
            public int Count;
            public bool IsLooped;
            
            public bool IsRepeatabel;
            public bool IsTriggerd { get; set; }
        }
    }
}
