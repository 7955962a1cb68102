/*
 * Gives the base spell controller the scene's WallSpell, looked up on first access and cached
 * afterwards.
 */
using Welvalin.BuffsDebuffs.Spells;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class WallSpellController : AbstractSpellController
    {
        private BaseSpell _spell;
        public override BaseSpell Spell => _spell ?? (_spell = FindObjectOfType<WallSpell>());
    }
}
