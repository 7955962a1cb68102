/*
 * Spell button bound to the scene's EarthshakeSpell, which is looked up once and cached.
 */
using UnityEngine;

using Welvalin.BuffsDebuffs.Spells;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class EarthshakeSpellController : AbstractSpellController
    {
        private BaseSpell _spell;
        public override BaseSpell Spell => _spell ?? (_spell = FindObjectOfType<EarthshakeSpell>());
    }
}
