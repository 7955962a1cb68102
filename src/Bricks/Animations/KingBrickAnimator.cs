/*
 * Drives the king brick's Animator and sounds on top of BrickAnimator. Skill activators set
 * Animator triggers and state flags. A second set of public hooks raises the matching QAction
 * events and sets or clears those flags as each skill phase begins and ends. The flags feed back
 * into behaviour: the movement setters replay a pending antibonus or super-hit trigger, and
 * SetAnimation ignores laugh and damage requests while a jump, fog, anger or recovery is active.
 * Update skips the base per-frame logic while the brick moves or jumps, and each Audio method
 * plays one serialized FMOD event.
 */
using FMODUnity;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Bricks.Animations
{
    public class KingBrickAnimator : BrickAnimator
    {
        /// <summary>
        /// Animator parameter names; they must match the parameters in the Animator Controller this
        /// animator drives.
        /// </summary>
        private const string Damage = "Damage";
        private const string MoveLeft = "MoveLeft";
        private const string MoveRight = "MoveRight";
        private const string Jump = "Jump";
        private const string AntibonusesSkill = "AntibonusesSkill";
        private const string SuperHitSkill = "SuperHitSkill";
        private const string RecoverySkill = "RecoverySkill";
        private const string FogSkill = "FogSkill";
        private const string Angry = "Angry";

        /// <summary>
        /// FMOD event paths chosen in the Inspector, each played by one method in the Audio region.
        /// </summary>
        [SerializeField, EventRef] private string _kingbrickAntibonus;
        [SerializeField, EventRef] private string _kingbrickFog;
        [SerializeField, EventRef] private string _kingbrickJump;
        [SerializeField, EventRef] private string _kingbrickRage;
        [SerializeField, EventRef] private string _kingbrickResurection;
        [SerializeField, EventRef] private string _kingbrickSuperhit;
        [SerializeField, EventRef] private string _kingbrickDeath;

        /// <summary>
        /// Raised by the hook methods below, so subscribers can react to camera shake, skill
        /// phases, the jump start and the end of the damage, anger, laugh and death sequences.
        /// </summary>
        public QAction OnStartShakeCamera = new QAction();
        public QAction OnEndShakeCamera = new QAction();

        public QAction OnDamageAnimationEnd = new QAction();
        public QAction OnAngerAnimationEnd = new QAction();
        public QAction OnLaughtAnimationEnd = new QAction();

        public QAction OnDefaultSkillAnimation = new QAction();
        public QAction OnDefaultSkillAnimationEnd = new QAction();

        public QAction OnSupperSkillAnimation = new QAction();
        public QAction OnSupperSkillAnimationEnd = new QAction();

        public QAction OnRecoverySkillAnimation = new QAction();
        public QAction OnRecoverySkillAnimationEnd = new QAction();

        public QAction OnFogSkillAnimation = new QAction();
        public QAction OnFogSkillAnimationEnd = new QAction();

        public QAction OnsupperJumpAnimation = new QAction();
        public QAction OnDeathAnimationEnd = new QAction();

        private bool _isMoveLeft;
        private bool _isMoveRight;
        private bool _isJump;

        /// <summary>
        /// The antibonus flag stays set from activation until OnDefaultSkillEnd. The super-hit flag
        /// stays set only until OnSupperSkill or OnSupperSkillEnd. The recovery flag stays set from
        /// activation until OnRecoverySkillEnd.
        /// </summary>
        private bool _isAntibonusUse;
        private bool _isSupperSkillUse;
        private bool _isRecoverySkillUse;

        public bool IsMoveLeft
        {
            get => _isMoveLeft;
            set
            {
                _isMoveLeft = value;
                Animator.SetBool(MoveLeft, IsMoveLeft);

                // Stopping movement ends here. Starting it re-fires the antibonus and super-hit
                // triggers while their flags are still set, so a super-hit activated but not yet
                // at OnSupperSkill is triggered again on every move start.
                if (!value)
                {
                    return;
                }

                if (_isAntibonusUse)
                {
                    ActivateAntibonusesSkill();
                }

                if (_isSupperSkillUse)
                {
                    ActivateSupperHitSkill();
                }
            }
        }

        public bool IsMoveRight
        {
            get => _isMoveRight;
            set
            {
                _isMoveRight = value;
                Animator.SetBool(MoveRight, IsMoveRight);

                // Follows the same replay rule as IsMoveLeft for pending antibonus and super-hit
                // triggers.
                if (!value)
                {
                    return;
                }

                if (_isAntibonusUse)
                {
                    ActivateAntibonusesSkill();
                }

                if (_isSupperSkillUse)
                {
                    ActivateSupperHitSkill();
                }
            }
        }

        public bool IsJump
        {
            get => _isJump;
            set
            {
                _isJump = value;

                // Both starting and ending a jump force normal playback speed.
                Animator.speed = 1;
                Animator.SetBool(Jump, _isJump);
            }
        }

        /// <summary>
        /// Set by ActiveFogSkill or OnFogSkill and cleared only by OnFogSkillEnd. While it is true,
        /// laugh and damage animations are suppressed.
        /// </summary>
        public bool IsFogSkillUse { get; private set; }

        public bool IsSupperHitSkill => _isSupperSkillUse;
        public bool IsAntibonusSkill => _isAntibonusUse;
        /// <summary>
        /// True from Anger until AngerAnimationEnd. It gates the same SetAnimation cases as the
        /// skill flags.
        /// </summary>
        private bool IsAnger { get; set; }

        public void ActivateAntibonusesSkill()
        {
            // An antibonus cannot start mid-jump. The flag keeps its previous value, so an
            // antibonus already pending is still replayed on the next move.
            if (IsJump)
            {
                return;
            }

            _isAntibonusUse = true;

            Animator.speed = 1;
            Animator.SetTrigger(AntibonusesSkill);
        }

        /// <summary>
        /// Unlike the antibonus, the super-hit has no jump check and fires even while IsJump is
        /// true.
        /// </summary>
        public void ActivateSupperHitSkill()
        {
            _isSupperSkillUse = true;

            Animator.speed = 1;
            Animator.SetTrigger(SuperHitSkill);
        }

        public void ActiveRecoverySkill()
        {
            _isRecoverySkillUse = true;

            Animator.speed = 1;
            Animator.SetTrigger(RecoverySkill);
        }

        public void ActiveFogSkill()
        {
            IsFogSkillUse = true;

            Animator.speed = 1;
            Animator.SetTrigger(FogSkill);
        }

        public void Anger()
        {
            Animator.speed = 1;
            Animator.SetTrigger(Angry);
            IsAnger = true;
        }

        public void StartShakeCamera()
        {
            OnStartShakeCamera.Invoke();
        }

        public void EndShakeCamera()
        {
            OnEndShakeCamera.Invoke();
        }

        /// <summary>
        /// Marks the antibonus phase as running. OnDefaultSkillEnd clears the flag that the
        /// movement setters check.
        /// </summary>
        public void OnDefaultSkill()
        {
            _isAntibonusUse = true;
            OnDefaultSkillAnimation.Invoke();
        }

        public void OnDefaultSkillEnd()
        {
            _isAntibonusUse = false;
            OnDefaultSkillAnimationEnd.Invoke();
        }

        /// <summary>
        /// Clearing the flag at the start of the skill, not at its end, stops further moves from
        /// re-triggering the super-hit.
        /// </summary>
        public void OnSupperSkill()
        {
            OnSupperSkillAnimation.Invoke();
            _isSupperSkillUse = false;
        }

        public void OnSupperSkillEnd()
        {
            OnSupperSkillAnimationEnd.Invoke();
            _isSupperSkillUse = false;
        }

        public void OnRecoverySkill()
        {
            OnRecoverySkillAnimation.Invoke();
            _isRecoverySkillUse = true;
        }

        public void OnRecoverySkillEnd()
        {
            OnRecoverySkillAnimationEnd.Invoke();
            _isRecoverySkillUse = false;
        }

        public void OnFogSkill()
        {
            OnFogSkillAnimation.Invoke();
            IsFogSkillUse = true;
        }

        public void OnFogSkillEnd()
        {
            OnFogSkillAnimationEnd.Invoke();
            IsFogSkillUse = false;
        }

        public void OnJumpStart()
        {
            OnsupperJumpAnimation.Invoke();
        }

        public void OnDamageEnd()
        {
            OnDamageAnimationEnd.Invoke();
        }

        public void OnLaughtEnd()
        {
            OnLaughtAnimationEnd.Invoke();
        }

        public void AngerAnimationEnd()
        {
            IsAnger = false;

            OnAngerAnimationEnd.Invoke();
        }

        public void DeathAnimationEnd()
        {
            OnDeathAnimationEnd.Invoke();
        }

        /// <summary>
        /// Maps base animation requests onto this Animator's parameters. Values with no case here,
        /// such as the Healing, Die or UnderArmorDemage requests sent by Brick, fall through the
        /// switch with no effect.
        /// </summary>
        public override void SetAnimation(BrickAnimationType brickAnimationType)
        {
            switch (brickAnimationType)
            {
                case BrickAnimationType.DefaultIdle:

                    // Repeated DefaultIdle requests are ignored, so the Idle trigger is not queued
                    // again. A plain Idle request always fires the trigger.
                    if (_currentAnimation == BrickAnimationType.DefaultIdle)
                    {
                        return;
                    }

                    _currentAnimation = BrickAnimationType.DefaultIdle;

                    Animator.speed = 1;
                    Animator.SetBool(IsFreeze, false);
                    Animator.SetTrigger(Idle);
                    break;

                case BrickAnimationType.Idle:

                    Animator.speed = 1;
                    Animator.SetTrigger(Idle);

                    _currentAnimation = BrickAnimationType.Idle;
                    break;

                // Freezing only sets the IsFreeze bool. Only the DefaultIdle case clears it; the
                // Idle case does not.
                case BrickAnimationType.BrickFreezed:

                    Animator.speed = 1;
                    Animator.SetBool(IsFreeze, true);

                    _currentAnimation = BrickAnimationType.BrickFreezed;
                    break;

                case BrickAnimationType.BallLoose:

                    // The laugh is skipped for a dead brick or while any special state is active.
                    // Otherwise Action1 and Idle are both set in the same frame and the laugh
                    // sound plays.
                    if (Brick.Health <= 0 || IsJump || IsFogSkillUse || IsAnger || _isRecoverySkillUse)
                    {
                        return;
                    }

                    Animator.speed = 1;

                    Animator.SetTrigger(Action1);
                    Animator.SetTrigger(Idle);

                    _currentAnimation = BrickAnimationType.BallLoose;

                    RuntimeManager.PlayOneShot(BrickAction1Laugh);
                    break;

                case BrickAnimationType.BrickDamaged:
                    // There is no health check here, unlike BallLoose; Brick.DamageHandle only
                    // requests this animation while health is above zero.
                    if (IsJump || IsFogSkillUse || IsAnger || _isRecoverySkillUse)
                    {
                        return;
                    }

                    Animator.speed = 1;

                    // Random.Range with int bounds excludes the upper bound, giving 0 to 2. Damage
                    // is therefore 1, 2 or 3, which picks one of three variants through the Damage
                    // integer before Action3 fires.
                    var damage = Random.Range(0, 3) + 1;
                    Animator.SetInteger(Damage, damage);
                    Animator.SetTrigger(Action3);

                    _currentAnimation = BrickAnimationType.BrickDamaged;

                    RuntimeManager.PlayOneShot(BrickEventKick);
                    break;

                // These two types are accepted but play nothing and leave _currentAnimation
                // unchanged.
                case BrickAnimationType.SpellBombing:
                    break;

                case BrickAnimationType.BrickAppearance:
                    break;
            }
        }

        /// <summary>
        /// Reacts to a lost ball with the laugh, subject to the BallLoose guards in SetAnimation.
        /// </summary>
        protected override void BallDied(Ball ball)
        {
            Animator.speed = 1;
            SetAnimation(BrickAnimationType.BallLoose);
        }

        protected override void Update()
        {
            // The base Update is skipped entirely while the brick is moving or jumping.
            if (IsMoveLeft || IsMoveRight || IsJump)
            {
                return;
            }

            base.Update();
        }

        #region Audio

        public void OnAntibonus()
        {
            RuntimeManager.PlayOneShot(_kingbrickAntibonus);
        }

        public void OnFog()
        {
            RuntimeManager.PlayOneShot(_kingbrickFog);
        }

        public void OnJumpEnd()
        {
            RuntimeManager.PlayOneShot(_kingbrickJump);
        }

        public void OnRage()
        {
            RuntimeManager.PlayOneShot(_kingbrickRage);
        }

        public void OnResurection()
        {
            RuntimeManager.PlayOneShot(_kingbrickResurection);
        }

        public void OnSuperhit()
        {
            RuntimeManager.PlayOneShot(_kingbrickSuperhit);
        }

        public void OnDeath()
        {
            RuntimeManager.PlayOneShot(_kingbrickDeath);
        }

        #endregion
    }
}
