namespace Welvalin.Map.Houses.Enums
{
    public enum HouseStatus
    {
        Closed = 0,
        Current = 1,
        Opened = 2,
        Blocked = 3
    }
}
