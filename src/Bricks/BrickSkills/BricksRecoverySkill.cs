/*
 * King-brick skill that brings destroyed bricks back inside one area. Init must run first: it
 * hooks the animator's recovery events and snapshots every other Brick in the scene, so bricks
 * created later are never considered. Activate raises OnStart and starts the animation. The
 * animation event then picks a random share of the dead bricks inside area NextAreaId and either
 * ends the skill at once or starts a coroutine. That coroutine revives the picked bricks one at a
 * time, waiting _delay seconds between them, and raises OnEnd when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.King;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    public class BricksRecoverySkill : SkillBase
    {
        private KingBrickAnimator _animator;
        private KingBrick        _brick;

        /// <summary>
        /// _minBricks and _maxBricks are percentages of the eligible dead bricks, and a value
        /// between them is drawn each time the skill fires.
        /// </summary>
        [Range(0, 100)]
        [SerializeField]
        private float _minBricks;
        [Range(0, 100)]
        [SerializeField]
        private float _maxBricks;
        [SerializeField]
        private float _delay;
        
#pragma warning disable 0649
        [SerializeField]
        private Area[] _areas;
#pragma warning restore 0649

        /// <summary>
        /// Fixed at Init time and excludes the king itself.
        /// </summary>
        private Brick[]     _bricks;

        public bool IsPlaying { get; private set; }

        public Area[] Areas
        {
            get { return _areas; }
            set { _areas = value; }
        }

        public int NextAreaId { get; set; }

        public override void Init(KingBrick king)
        {
            _animator  = king.KingBrickAnimator;
            _animator.OnRecoverySkillAnimation += OnRecoverySkillAnimationHandler;
            _animator.OnRecoverySkillAnimationEnd += OnRecoverySkillAnimationEndHandler;
            _brick = king;
            _bricks = FindObjectsOfType<Brick>().Where(b => b != _brick).ToArray();
        }

        public override void Activate()
        {
            OnStartEvent();
            _animator.ActiveRecoverySkill();
        }

        public void Break()
        {
            // Only stops the coroutine: IsPlaying keeps its value and OnEnd is not raised.
            StopAllCoroutines();
        }

        private void OnRecoverySkillAnimationHandler()
        {
            // When the king already has no health, the skill ends without reviving anything.
            if (_brick.Health > 0)
            {
                var  dateTime = DateTime.Now;
                // This generator, seeded from the current millisecond, only drives the shuffle
                // below.
                var  random   = new System.Random(dateTime.Millisecond);
                var needCorrect  = GetBricksForRegion(Areas[NextAreaId].Regions);
                // Only bricks with no health remain, and they are put in random order, so taking
                // the first len of them picks a random subset.
                needCorrect = needCorrect.Where(b => b.Health <= 0).OrderBy(x => random.Next()).ToList();
                // Example: with 10 dead bricks and a drawn 35, len = (int)(35 * 10 / 100) = 3. A
                // single dead brick always gives 1. No dead bricks gives 0, which ends the skill
                // below.
                var len = needCorrect.Count != 1 ? (int)((UnityEngine.Random.Range(_minBricks, _maxBricks) * needCorrect.Count) / 100) : 1;
                if (len <= 0)
                {
                    IsPlaying = false;
                    OnEndEvent();
                    return;
                }
                IsPlaying = true;
                StartCoroutine(RecoveryBricks(needCorrect.ToArray(), len));
                return;
            }
            OnEndEvent();
        }

        private void OnRecoverySkillAnimationEndHandler()
        {
        }

        /// <summary>
        /// A brick matches when its x lies within Position.x ± Size.x and its z within Position.z ±
        /// Size.y, so Size holds half-extents on the x/z plane. A brick inside several regions is
        /// added once per region.
        /// </summary>
        private List<Brick> GetBricksForRegion(Region[] regions)
        {
            var cur = new List<Brick>();
            for (var i = 0; i < regions.Length; i++)
            {
                for (var j = 0; j < _bricks.Length; j++)
                {
                    var pos = _bricks[j].Position;
                    if (pos.x >= regions[i].Position.x - regions[i].Size.x && pos.x <= regions[i].Position.x + regions[i].Size.x)
                    {
                        if (pos.z >= regions[i].Position.z - regions[i].Size.y && pos.z <= regions[i].Position.z + regions[i].Size.y)
                        {
                            cur.Add(_bricks[j]);
                        }
                    }
                }
            }
            return cur;
        }

        private IEnumerator RecoveryBricks(Brick[] bricks, int len)
        {
            for (var i = 0; i < len; i++)
            {
                // If the king dies mid-way, the coroutine stops here without clearing IsPlaying or
                // raising OnEnd.
                if (_brick.Health <= 0)
                {
                    yield break;
                }
                bricks[i].Recovery();
                // The wait comes after each revival, so the last brick is followed by one more
                // _delay before OnEnd.
                yield return new WaitForSeconds(_delay);
            }
            IsPlaying = false;
            OnEndEvent();
        }
    }
}
