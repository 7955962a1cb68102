/*
 * Controls a ball's looks: it plays a joy sound when the ball reaches a win state, switches both
 * eyes off when it loses, and passes a look target on to both BallEye components. The Animator on
 * the same object is found lazily, and its enabled flag is exposed as IsAnimationEnabled.
 */
using FMODUnity;
using Welvalin.Balls.Enums;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    [RequireComponent(typeof(Animator))]
    public class BallAnimation : MonoBehaviour
    {
        [SerializeField] private BallEye _leftEye;
        [SerializeField] private BallEye _rightEye;
        [SerializeField] private BallCategory _category;

        private Animator _animator;

        #region FMOD sounds

        protected string SimpleballAction3 = "event:/Balls/simpleball_action3";
        protected string FireballAction6Joy = "event:/Balls/fireball_action6_joy";
        protected string IceballAction6Joy = "event:/Balls/iceball_action6_joy";
        protected string BallAction1Choose = "event:/Balls/ball_action1_choose";

        #endregion

        public BallCategory BallCategory => _category;

        /// <summary>
        /// Cached after the first GetComponent call; RequireComponent keeps an Animator on the
        /// object.
        /// </summary>
        private Animator Animator
        {
            get
            {
                if (_animator != null)
                {
                    return _animator;
                }

                _animator = GetComponent<Animator>();
                return _animator;
            }
        }

        public bool IsAnimationEnabled
        {
            get => Animator.enabled;
            set => Animator.enabled = value;
        }

        public void SetTargetObjectForLooking(Transform target, bool isLoockAtDirection = true)
        {
            _leftEye.Target = target;
            _leftEye.IsLookInDirection = isLoockAtDirection;

            _rightEye.Target = target;
            _rightEye.IsLookInDirection = isLoockAtDirection;
        }

        /// <summary>
        /// Win and IdleWin play a one-shot only for the Simple and Fire categories; other
        /// categories stay silent. The eyes are switched off for Lose and back on for any other
        /// state.
        /// </summary>
        public void UpdateState(BallAnimationState animationState)
        {
            switch (animationState)
            {
                case BallAnimationState.Win:
                case BallAnimationState.IdleWin:
                    switch (_category)
                    {
                        case BallCategory.Simple: 
                        RuntimeManager.PlayOneShot(SimpleballAction3);
                        break;
                      case BallCategory.Fire: 
                        RuntimeManager.PlayOneShot(FireballAction6Joy);
                        break;
                    }
                    break;
                default:
                    break;
            }

            if (Animator == null)
            {
                return;
            }

            _leftEye.IsActuve = animationState != BallAnimationState.Lose;
            _rightEye.IsActuve = animationState != BallAnimationState.Lose;
        }
    }
}
