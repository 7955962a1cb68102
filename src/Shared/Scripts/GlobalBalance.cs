using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts
{
    public static class GlobalBalance
    {
        public class SpellPack
        {
            public int Count;
            public int Price;
        }

        private static readonly SpellPack[] SpellPacks =
        {
            new SpellPack {Count = 1, Price = 100},
            new SpellPack {Count = 3, Price = 250},
            new SpellPack {Count = 5, Price = 400}
        };

        public static SpellPack[] GetSpellPackPrices(SpellCategory category)
        {
            return SpellPacks;
        }
    }
}
