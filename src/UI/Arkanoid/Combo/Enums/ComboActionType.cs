namespace Welvalin.UI.Arkanoid.Combo.Enums
{
    public enum ComboActionType
    {
        Text,
        LightingSpell,
        BombingSpell
    }
}
