namespace Welvalin.EventSystem
{
    public enum ListenerPriority
    {
        LowLevel,
        MiddleLevel,
        HighLevel
    }
}
