namespace Welvalin.Enums
{
    public enum BonusMode
    {
        None = 0,
        BigBall = 1,
        SmallBall = 2,
        QuickBall = 3,
        SlowBall = 4,
        ExtraBalls = 5,
        FallingPaddle = 6,
        ShootingPaddle = 7,
        StickyPaddle = 8
    }
}
