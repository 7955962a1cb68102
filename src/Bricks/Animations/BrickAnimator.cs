using System.Collections;
using FMODUnity;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.Animations
{
    public class BrickAnimator : MonoBehaviour
    {
        public enum BrickAnimationType
        {
            DefaultIdle,
            Idle,
            BrickFreezed,
            BallLoose,
            BrickDamaged,
            SpellBombing,
            BrickAppearance,
            Healing,
            UnderArmorDemage,
            Die
        }

        public const string Die = "Die";

        protected const string IsFreeze = "IsFreeze";
        protected const string Idle = "Idle";
        protected const string Action1 = "Action1";
        protected const string Action3 = "Action3";

        private const string Appearance = "Appearance";
        private const string Healing = "Healing";
        private const string UnderArmorDamage = "UnderArmorDamage";
        private const string SpellBombing = "SpellBombing";
        private const string BrickAppearanceEvent = "event:/Bricks/brick_appearance";
        private const int MaxAppearanceSounds = 3;

        public static float BricksAppearanceSoundCounter;

        [SerializeField] private Animator _animator;
        [SerializeField] private float _triggerDelay = 0.5f;
        [SerializeField] private float _idleMinDelay = 5f;
        [SerializeField] private float _idleMaxDelay = 15f;

        private float _idleTime;

        private Brick _brick;

        protected string BrickAction1Laugh = "event:/Bricks/brick_action1_laugh";
        protected string BrickEventKick = "event:/Bricks/brick_kick";

        protected BrickAnimationType _currentAnimation;

        public Animator Animator => _animator ?? (_animator = GetComponentInChildren<Animator>());

        protected Brick Brick => _brick ?? (_brick = GetComponentInParent<Brick>());

        public virtual void SetAnimation(BrickAnimationType brickAnimationType)
        {
            switch (brickAnimationType)
            {
                case BrickAnimationType.Idle:
                    Animator.SetTrigger(Idle);
                    break;

                case BrickAnimationType.BallLoose:
                    if (Brick.Health <= 0)
                    {
                        return;
                    }

                    Animator.SetTrigger(Action1);
                    RuntimeManager.PlayOneShot(BrickAction1Laugh);
                    break;

                case BrickAnimationType.BrickDamaged:
                    Animator.SetTrigger(Action3);
                    RuntimeManager.PlayOneShot(BrickEventKick);
                    break;

                case BrickAnimationType.UnderArmorDemage:
                    Animator.SetTrigger(UnderArmorDamage);
                    RuntimeManager.PlayOneShot(BrickEventKick);
                    break;

                case BrickAnimationType.SpellBombing:
                    Animator.SetBool(SpellBombing, true);
                    break;

                case BrickAnimationType.Healing:
                    Animator.SetTrigger(Healing);
                    break;

                case BrickAnimationType.Die:
                    Animator.SetTrigger(Die);
                    break;
            }

            _currentAnimation = brickAnimationType;
        }

        public void PlayAppearanceAnimation()
        {
            Animator.SetTrigger(Appearance);
            _currentAnimation = BrickAnimationType.BrickAppearance;

            if (BricksAppearanceSoundCounter < MaxAppearanceSounds)
            {
                RuntimeManager.PlayOneShot(BrickAppearanceEvent);
            }

            BricksAppearanceSoundCounter++;
        }

        public void ResetAnimationState()
        {
            Animator.SetBool(SpellBombing, false);
            _currentAnimation = BrickAnimationType.DefaultIdle;
        }

        public void PlayeWithDelay(string trigger)
        {
            StartCoroutine(SetTriggerWithDelay(trigger));
        }

        private IEnumerator SetTriggerWithDelay(string trigger)
        {
            yield return new WaitForSeconds(_triggerDelay);

            Animator.speed = 1;
            Animator.SetTrigger(trigger);
        }

        protected virtual void BallDied(Ball ball)
        {
            SetAnimation(BrickAnimationType.BallLoose);
        }

        protected void OnEnable()
        {
            _idleTime = Random.Range(_idleMinDelay, _idleMaxDelay);
            Brick.Level.OnBallDied += BallDied;
        }

        protected void OnDisable()
        {
            Brick.Level.OnBallDied -= BallDied;
        }

        protected virtual void Update()
        {
            _idleTime -= Time.deltaTime;

            if (_idleTime > 0f || Brick.Health <= 0)
            {
                return;
            }

            _idleTime = Random.Range(_idleMinDelay, _idleMaxDelay);
            SetAnimation(BrickAnimationType.Idle);
        }
    }
}
