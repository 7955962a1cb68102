namespace Welvalin.Map.InteractionObjects.Enums
{
    public enum ChestBonusType
    {
        Adv,
        Daily
    }
}
