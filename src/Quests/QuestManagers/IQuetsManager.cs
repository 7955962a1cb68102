namespace Welvalin.Quests.QuestManagers
{
    public interface IQuetsManager
    {
        void UpdateQuests();
    }
}
