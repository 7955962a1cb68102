/*
 * Pack content entry for an amount of spells of one category; its Type is always Spell.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Purchasing
{
    public class SpellContentItem : PackContentItem
    {
        public SpellCategory SpellCategory { get; set; }

        public override PackItemType Type => PackItemType.Spell;
    }
}
