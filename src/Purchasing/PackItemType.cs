namespace Welvalin.Purchasing
{
    public enum PackItemType
    {
        Resource,
        Spell
    }
}
