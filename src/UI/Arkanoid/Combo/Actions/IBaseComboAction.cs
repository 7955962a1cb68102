using Welvalin.UI.Arkanoid.Combo.Enums;

namespace Welvalin.UI.Arkanoid.Combo.Actions
{
    public interface IBaseComboAction
    {
        ComboActionType ActionType { get; }
    }
}
