namespace Welvalin.Map.Houses.Enums
{
    public enum HouseAnimationType
    {
        Tap = 0,
        Complete = 1,
        Open = 2,
        Upgrade = 3
    }
}
