namespace Welvalin.Quests.Enums
{
    public enum QuestState
    {
        None = -1,
        Pending = 0,
        Started = 1,
        Opening = 2,
        Watched = 3,
        Finished = 4,
        Closed = 5,
        Locked = 6,
        Sleeping = 7
    }
}
