/*
 * Serializable combo action data holding a TextActionType, always reporting the Text action type.
 */
using System;
using Welvalin.UI.Arkanoid.Combo.Enums;

namespace Welvalin.UI.Arkanoid.Combo.Actions
{
    [Serializable]
    public class TextAction : IBaseComboAction
    {
        public TextActionType TextActionType;

        public ComboActionType ActionType => ComboActionType.Text;
    }
}
