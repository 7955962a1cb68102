/*
 * A wall spell that shows the level's fence wall and counts collisions against it. Activate works
 * only in ball selection; it charges one spell and subscribes to the fence collider. The two
 * tutorial entry points do the same without charging: one makes an unbreakable wall, the other
 * uses a given number of lives. Each collision spends a life unless the wall is unbreakable, and
 * the wall is hidden when lives reach zero.
 */
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Level.Scenes.Scripts;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class WallSpell : BaseSpell
    {
        [SerializeField] private int _lifes;

        private Decoration _decoration;
        private int _currentLifes;
        private bool _isNeverDying;
        public override SpellCategory SpellCategory => SpellCategory.Wall;

        private Decoration Decoration => _decoration ??= FindObjectOfType<Decoration>();

        public override void Activate()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            // Lives are refilled before the IsSpellEnabled check, so activating an already enabled
            // wall restores its lives without charging or subscribing again.
            _isNeverDying = false;
            _currentLifes = _lifes;

            if (IsSpellEnabled)
            {
                return;
            }

            base.Activate();
            Player.DecreaseSpell(SpellCategory, 1);
            Decoration.FenceCollider.OnFenceCollision += OnFenceCollision;
            Decoration.ShowWall();
        }

        public void ActivateForTutorial()
        {
            _isNeverDying = true;
            _currentLifes = _lifes;

            if (IsSpellEnabled)
            {
                return;
            }

            base.Activate();
            Decoration.FenceCollider.OnFenceCollision += OnFenceCollision;
            Decoration.ShowWall();
        }

        public void ActivateForTutorial(int lifes)
        {
            _isNeverDying = false;
            _currentLifes = lifes;

            if (IsSpellEnabled)
            {
                return;
            }

            base.Activate();
            Decoration.FenceCollider.OnFenceCollision += OnFenceCollision;
            Decoration.ShowWall();
        }

        public override void Deactivate()
        {
            base.Deactivate();

            if (Level.LevelPhase == LevelPhase.SelectBall)
            {
                Player.IncreaseSpell(SpellCategory, 1);
            }

            Decoration.FenceCollider.OnFenceCollision -= OnFenceCollision;
            Decoration.HideWall();
        }

        /// <summary>
        /// With _lifes of 3, hits leave 2 and then 1 (HitWall each time), then 0, which hides the
        /// wall. In never-dying mode the count stays as it is, so every hit calls HitWall as long
        /// as lives started above zero.
        /// </summary>
        private void OnFenceCollision(Collision col)
        {
            if (!_isNeverDying) 
            {
                _currentLifes--;
            }

            if (_currentLifes > 0)
            {
                Decoration.HitWall();
            }
            else
            {
                Decoration.HideWall();
            }
        }
    }
}
