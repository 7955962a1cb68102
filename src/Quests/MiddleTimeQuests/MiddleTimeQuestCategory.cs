namespace Welvalin.Quests.MiddleTimeQuests
{
    public enum MiddleTimeQuestCategory
    {
        UpgradeBuilding = 0
    }
}
