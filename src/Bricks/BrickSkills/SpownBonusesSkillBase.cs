/*
 * Skill that makes the king brick spawn random bonuses in rounds. Init hooks the default-skill
 * animation events, and Activate only loads the counter. Update then starts each round by playing
 * the animation and raising OnStart, waiting _maxDelay seconds between rounds and while the king
 * is moving. Each animation event spawns one bonus of a random type from _bonusTypes, 3 units up,
 * above this object. The end event raises OnWaitNext while rounds remain, or OnEnd once the
 * counter reaches zero.
 */
using Welvalin.Bricks.King;
using Welvalin.Enums;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    public class SpownBonusesSkillBase : SkillBase
    {
#pragma warning disable 0649
        [SerializeField]
        private BonusMode[] _bonusTypes;
        [SerializeField]
        private int _bonusesCount;
        [SerializeField]
        private float _maxDelay;
#pragma warning restore 0649

        private int _count;
        private float _delay;
        private KingBrick _brick;
        
        private PrefabFactory _prefabFactory;
        private PrefabFactory PrefabFactory
        {
            get { return _prefabFactory ?? (_prefabFactory = FindObjectOfType<PrefabFactory>()); }
        }

        public override void Init(KingBrick king)
        {
            _brick = king;
            _brick.KingBrickAnimator.OnDefaultSkillAnimation += OnDefaultSkillAnimationHandler;
            _brick.KingBrickAnimator.OnDefaultSkillAnimationEnd += OnDefaultSkillAnimationEndHandler;
        }

        public override void Activate()
        {
            _count = _bonusesCount;
            _delay = 0;
        }

        private void OnDefaultSkillAnimationHandler()
        {
            // The counter drops before the check. With _bonusesCount 3, the events spawn at counts
            // 2, 1 and 0; Update then stops starting rounds, and a fourth event would only raise
            // OnEnd.
            _count--;
            if (_count < 0)
            {
                OnEndEvent();
                return;
            }
            // The int overload of Random.Range excludes the upper bound, so the index stays within
            // the array.
            var type = _bonusTypes[UnityEngine.Random.Range(0, _bonusTypes.Length)];
            PrefabFactory.InstantiateBonus(type, new Vector3(transform.position.x, 3f, transform.position.z));
        }

        private void OnDefaultSkillAnimationEndHandler()
        {
            if (_count <= 0)
            {
                OnEndEvent();
            }
            else
            {
                OnWaitNextEvent();
            }
        }

        private void Update()
        {
            // A count of zero or less means the skill is idle or finished, so no new round starts.
            if (_count <= 0)
            {
                return;
            }
            if (_delay > 0f)
            {
                _delay -= Time.deltaTime;
                return;
            }

            // While the king is moving, the round is held back and retried each frame; the delay
            // is already used up.
            if (_brick.KingJumpBehaviour.IsMove)
            {
                return;
            }

            // Right after Activate, _delay is 0, so the first round starts on the next frame the
            // king is still. Later rounds start at least _maxDelay seconds apart.
            _delay = _maxDelay;
            _brick.KingBrickAnimator.ActivateAntibonusesSkill();
            OnStartEvent();
        }
    }
}
