namespace Welvalin.Bricks.Enums
{
    public enum BrickName
    {
        None = 0,
        Simple1 = 1,
        Simple2 = 2,
        Simple4 = 3,
        Simple5 = 4,
        Shield = 5,
        Breeder = 6,
        BreederChild = 7
    }
}
