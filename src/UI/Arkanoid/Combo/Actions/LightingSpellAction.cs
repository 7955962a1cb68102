/*
 * Serializable combo action data with a brick count and a pure damage value, always reporting the
 * LightingSpell action type.
 */
using System;
using Welvalin.UI.Arkanoid.Combo.Enums;

namespace Welvalin.UI.Arkanoid.Combo.Actions
{
    [Serializable]
    public class LightingSpellAction : IBaseComboAction
    {
        public int BricksCount;
        public int PureDamage;

        public ComboActionType ActionType => ComboActionType.LightingSpell;
    }
}
