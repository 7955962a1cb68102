namespace Welvalin.Balls.Enums
{
    public enum BallCategory
    {
        None = 0,
        Simple = 1,
        Fire = 2,
        Common = Simple
    }
}
