namespace Welvalin.Shared.Scripts.Enums
{
    public enum ResourceType
    {
        None = 0,
        Elixir = 1,
        Wood = 2,
        Crystal = 3,
        Coin = 4,
        VideoAdv = 5
    }
}
