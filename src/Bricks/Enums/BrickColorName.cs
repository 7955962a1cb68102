namespace Welvalin.Bricks.Enums
{
    public enum BrickColorName
    {
        Yellow0 = 0,
        Orange1 = 1,
        GrayOrange2 = 2,
        Green3 = 3,
        GrayGreen4 = 4,
        Red5 = 5,
        Blue6 = 6,
        Gray7 = 7,
        Unlit = 8
    }
}
