namespace Welvalin.Map.InteractionObjects.Enums
{
    public enum InteractionObjectAlias
    {
        EpisodeBlockerEpisode1 = 1,
        EpisodeBlockerEpisode2 = 2,
        EpisodeBlockerEpisode3 = 3,
        LevelBlocker1Episode2 = 4,
        LevelBlocker1Episode3 = 5,
        LevelBlocker2Episode3 = 6,
        LevelBlocker3Episode3 = 7,
        MarketPlaceEpisode1 = 8,
        MarketPlaceEpisode2 = 9,
        MarketPlaceEpisode3 = 10,
        ElixirFarmEpisode1 = 11,
        ElixirFarmEpisode2 = 12,
        WoodFarmEpisode2 = 13,
        ElixirFarmEpisode3 = 14,
        WoodFarmEpisode3 = 15,
        DecorationBuildingEpisode2 = 16,
        DecorationBuilding1Episode3 = 17,
        DecorationBuilding2Episode3 = 18,
        ObeliskEpisode2 = 19,
        ObeliskEpisode3 = 20
    }
}
