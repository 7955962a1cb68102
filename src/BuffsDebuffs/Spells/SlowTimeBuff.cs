/*
 * A spell that can be switched on only during ball selection; it spends one spell charge and shows
 * a plasma field. The three divider values are exposed for other code to read.
 */
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class SlowTimeBuff : BaseSpell
    {
        [SerializeField] private float _ballSpeedDivider;
        [SerializeField] private float _bonusSpeedDivider;
        [SerializeField] private float _resourceSpeedDivider;

        [SerializeField] private ParticleSystem _plazmaField;
        public override SpellCategory SpellCategory => SpellCategory.SlowTime;
        public float BallSpeedDivider { get => _ballSpeedDivider; }
        public float BonusSpeedDivider { get => _bonusSpeedDivider; }
        public float ResourceSpeedDivider { get => _resourceSpeedDivider; }

        public override void Activate()
        {
            // Outside SelectBall the call does nothing: no charge is taken and base is not called.
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            base.Activate();

            Player.DecreaseSpell(SpellCategory, 1);
            _plazmaField.gameObject.SetActive(true);
        }

        /// <summary>
        /// Refunds the charge only while still in ball selection; the field is hidden in any phase.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            if (Level.LevelPhase == LevelPhase.SelectBall)
            {
                Player.IncreaseSpell(SpellCategory, 1);
            }

            _plazmaField.gameObject.SetActive(false);
        }
    }
}
