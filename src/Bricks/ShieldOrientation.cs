namespace Welvalin.Bricks
{
    public enum ShieldOrientation
    {
        South = 0,
        West = 1,
        North = 2,
        East = 3
    }
}
