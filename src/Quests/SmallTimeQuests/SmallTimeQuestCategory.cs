namespace Welvalin.Quests.SmallTimeQuests
{
    public enum SmallTimeQuestCategory
    {
        Antibonus = 0,
        Daily = 1
    }
}
