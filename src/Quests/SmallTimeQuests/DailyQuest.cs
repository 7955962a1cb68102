/*
 * A small-time quest in the Daily category, with no added data or behaviour.
 */
namespace Welvalin.Quests.SmallTimeQuests
{
    public sealed class DailyQuest : SmallTimeQuest
    {
        public DailyQuest()
        {
            Category = SmallTimeQuestCategory.Daily;
        }
    }
}
