namespace Welvalin.Shared.Scripts.Enums
{
    public enum PublisherType
    {
        Teldevel,
        Dorsalio,
        Elvevio
    }
}
