namespace Welvalin.Shared.Scripts.Enums
{
    public enum DummyPopupPanelStyle
    {
        Big = 1,
        Small = 2
    }
}
