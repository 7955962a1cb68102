namespace Welvalin.Quests.Enums
{
    public enum QuestType
    {
        SmallTime = 0,
        MiddleTime = 1,
        LongTimeQuest = 2
    }
}
