/*
 * Earthshake spell that damages every brick over a timed shake. It is allowed only during the
 * SelectBall phase and only with more than one brick. It shuffles the bricks and splits them
 * across at most five shakes spaced evenly over Duration. A coroutine hits a batch per shake and
 * deactivates the spell at the end.
 */
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class EarthshakeSpell : BaseSpell
    {
        [SerializeField] int _brickDamage;
        [SerializeField] float _duration;
        const int MaxShakeIterations = 5;

        public override SpellCategory SpellCategory => SpellCategory.Earthshake;
        public float Duration => _duration;

        public override void Activate()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
                return;

            List<Brick> bricks = Level.GetBricks().ToList();
            if (bricks.Count <= 1)
                return;
            
            base.Activate();
            Player.DecreaseSpell(SpellCategory);
            bricks.Shuffle();
            Level.ShakeController.PlayEarthshakeSpellShake(Duration);
            // With 12 bricks there are 5 shakes, each Duration/5 apart, and each hits ceil(12/5) =
            // 3 bricks; with 4 bricks there are 4 shakes of one brick each.
            int shakeIterations = bricks.Count > MaxShakeIterations ? MaxShakeIterations : bricks.Count;
            float waitFor = Duration / shakeIterations;
            // Rounding up means that shakes times batch size covers every brick; the surplus
            // attempts in the last shakes find an empty collection.
            int damageBricksPerShake = Mathf.CeilToInt((float) bricks.Count / shakeIterations);
            StartCoroutine(DamageBrick(bricks, waitFor, damageBricksPerShake, shakeIterations));
            MapManager.SpellHintCounterHelper.OnSpellUsedOnLevel(Level.HouseModel.Settings.Id);

        }

        IEnumerator DamageBrick(ICollection<Brick> bricks, float waitFor, int damageBricksPerShake, int shakeIterations)
        {
            for (int i = 0; i < shakeIterations; i++)
            {
                for (int j = 0; j < damageBricksPerShake; j++)
                {
                    // Takes the first remaining brick of the shuffled list and removes it after
                    // damage, so each brick is hit once.
                    Brick brick = bricks.FirstOrDefault();

                    if (brick == null)
                        continue;
                    
                    brick.CauseDamage(damage: _brickDamage);
                    bricks.Remove(brick);
                }

                // The wait also follows the last shake, so Deactivate comes a full Duration after
                // activation.
                yield return new WaitForSeconds(waitFor);
            }
            
            Deactivate();
        }
    }
}
