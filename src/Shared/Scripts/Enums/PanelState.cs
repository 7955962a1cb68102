namespace Welvalin.Shared.Scripts.Enums
{
    public enum PanelState
    {
        Closed = 0,
        Opening,
        Opened,
        Closing
    }
}
