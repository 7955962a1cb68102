/*
 * King-brick skill that starts the super-hit animation on Activate and raises OnStart. When the
 * animator's mid-animation event fires, it spawns a SuperHit effect at this skill's position and
 * raises OnEnd at once, so the end-of-animation handler has nothing left to do.
 */
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.King;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    public class SuperHitSkill : SkillBase
    {
#pragma warning disable 0649
        [SerializeField]
        private SuperHit _superHitPrefab;
#pragma warning restore 0649

        private KingBrickAnimator _animator;

        public override void Init(KingBrick king)
        {
            _animator = king.KingBrickAnimator;
            _animator.OnSupperSkillAnimation += OnSupperSkillAnimationHandler;
            _animator.OnSupperSkillAnimationEnd += OnSupperSkillAnimationEndHandler;
        }

        public override void Activate()
        {
            _animator.ActivateSupperHitSkill();
            OnStartEvent();
        }

        private void OnSupperSkillAnimationHandler()
        {
            var hit = Instantiate(_superHitPrefab);
            hit.transform.position = Transform.position;
            OnEndEvent();
        }
        
        private void OnSupperSkillAnimationEndHandler()
        {
        }
    }
}
