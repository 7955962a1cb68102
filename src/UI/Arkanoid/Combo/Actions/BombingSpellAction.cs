/*
 * Serializable combo action data carrying a bomb count, always reporting the BombingSpell action
 * type.
 */
using System;
using Welvalin.UI.Arkanoid.Combo.Enums;

namespace Welvalin.UI.Arkanoid.Combo.Actions
{
    [Serializable]
    public class BombingSpellAction : IBaseComboAction
    {
        public int BombsCount;

        public ComboActionType ActionType => ComboActionType.BombingSpell;
    }
}
