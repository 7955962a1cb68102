/*
 * Animates a decorative king, shown only on levels without a boss. It laughs when a ball dies, and
 * it has laugh and win sequences that run a callback after a fixed delay. The ball-death handler
 * is subscribed in Start, re-subscribed in OnEnable and removed in OnDisable, and only when the
 * decoration is visible.
 */
using System;
using System.Collections;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.King
{
    public class KingDecoration : MonoBehaviour
    {
        /// <summary>
        /// Animator trigger ids are hashed once and shared by all instances.
        /// </summary>
        private static readonly int TriggerNameStartLaugh = Animator.StringToHash ("StartLaugh");
        private static readonly int TriggerNameUserWin = Animator.StringToHash ("UserWin");
        private static readonly int TriggerNameBallDied = Animator.StringToHash ("BallDied");
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _container;
        [SerializeField] [FMODUnity.EventRef] private string _kingLaughEvent = "event:/Bricks/king/kingbrick_laugh";
        [SerializeField] [FMODUnity.EventRef] private string _kingRageEvent = "event:/Bricks/king/kingbrick_rage";
        private Arkanoid.Level _level;

        private bool _isDecorationKingVisible = false;
        
        private Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Arkanoid.Level>());

        public void StartLaugh(Action onStartLaughAnimationFinished = null)
        {
            _animator.SetTrigger(TriggerNameStartLaugh);
            StartCoroutine(StartLaughAnimationFinished(onStartLaughAnimationFinished));
        }

        /// <summary>
        /// Waits 0.15 s after the laugh trigger, then plays the laugh sound and runs the optional
        /// callback.
        /// </summary>
        private IEnumerator StartLaughAnimationFinished(Action onStartLaughAnimationFinished = null)
        {
            yield return new WaitForSeconds(0.15f);
            FMODUnity.RuntimeManager.PlayOneShot(_kingLaughEvent);
            onStartLaughAnimationFinished?.Invoke();
        }
        
        public void StartUserWin(Action onUserWinAnimationFinished = null)
        {
            _animator.SetTrigger(TriggerNameUserWin);
            StartCoroutine(UserWinAnimationFinished(onUserWinAnimationFinished));
        }

        /// <summary>
        /// Plays the rage sound at once, then runs the optional callback after 1 s.
        /// </summary>
        private IEnumerator UserWinAnimationFinished(Action onUserWinAnimationFinished = null)
        {
            FMODUnity.RuntimeManager.PlayOneShot(_kingRageEvent);
            yield return new WaitForSeconds(1f);
            onUserWinAnimationFinished?.Invoke();
        }
        
        void Start()
        {
            // Visibility is decided once, here. While it is false, the handler is never
            // subscribed.
            _isDecorationKingVisible = !Level.HouseModel.HasBossOnCurrentLevel();
            _container.SetActive(_isDecorationKingVisible);
            if (_isDecorationKingVisible)
            {
                Level.OnBallDied += LevelOnOnBallDied;
            }
        }

        private void OnEnable()
        {
            // On the first enable this flag is still false, because OnEnable runs before Start.
            // That is why Start makes the first subscription.
            if (_isDecorationKingVisible)
            {
                Level.OnBallDied += LevelOnOnBallDied;
            }
        }

        private void OnDisable()
        {
            if (_isDecorationKingVisible)
            {
                Level.OnBallDied -= LevelOnOnBallDied;
            }
        }

        private void LevelOnOnBallDied(Ball ball)
        {
            FMODUnity.RuntimeManager.PlayOneShot(_kingLaughEvent);
            _animator.SetTrigger(TriggerNameBallDied);
        }
    }
}
