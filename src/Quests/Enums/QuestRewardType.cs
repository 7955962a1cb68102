namespace Welvalin.Quests.Enums
{
    public enum QuestRewardType
    {
    }
}
