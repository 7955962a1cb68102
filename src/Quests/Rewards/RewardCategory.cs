namespace Welvalin.Quests.Rewards
{
    public enum RewardCategory
    {
        Coins = 0,
        Resource = 1,
        Ball = 2,
        Spell = 3
    }
}
