namespace Welvalin.Map.InteractionObjects.Enums
{
    public enum InteractionObjectConsumable
    {
        None = 0
    }
}
