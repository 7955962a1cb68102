namespace Welvalin.App.Advertising
{
    public enum EpisodeAdvPlacement
    {
        AdvChest = 0,
        DoubleChestReward = 1,
        DoubleLevelReward = 2,
        Marketplace = 3,
        NotEnoughEnergy = 4,
        Quest = 5,
        QuestDoubleReward = 6,
        SkipLevel = 7
    }
}
