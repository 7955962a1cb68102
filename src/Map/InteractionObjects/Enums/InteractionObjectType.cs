namespace Welvalin.Map.InteractionObjects.Enums
{
    public enum InteractionObjectType
    {
        Farm = 0,
        MarketPlace = 1,
        LevelBlocker = 2,
        EpisodeBlocker = 3,
        Decoration = 4,
        Obelisk = 5
    }
}
