namespace Welvalin.Bricks
{
    public enum BrickCategory
    {
        Simple,
        Simple2,
        Simple5,
        Shield,
        Breeder,
        King
    }
}
