namespace Welvalin.Map.InteractionObjects.Enums
{
    public enum InteractionObjectStatus
    {
        Disabled = 0,
        Damaged = 1,
        Working = 2
    }
}
