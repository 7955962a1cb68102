namespace Welvalin.UI.Shop.Enums
{
    public enum ChestType
    {
        None = 0,
        Daily = 1,
        Small = 2,
        Medium = 3,
        Big = 4
    }
}
