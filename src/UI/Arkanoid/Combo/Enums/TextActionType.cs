namespace Welvalin.UI.Arkanoid.Combo.Enums
{
    public enum TextActionType
    {
        None = 0,
        Combo = 1
    }
}
