namespace Welvalin.Quests.LongTimeQuests
{
    public enum LongTimeQuestCategory
    {
        UplockEpisodeBlocker = 0,
        ConnectFacebook = 1,
        WatchRewardedVideo = 2
    }
}
