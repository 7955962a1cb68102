namespace Welvalin.Triggers
{
    public enum TriggerType
    {
        None = 0,
        False = 1,
        BallProduced = 2,
        LevelUnlocked = 3,
        LevelCompleted = 4,
        QuestStarting = 5,
        QuestCompleted = 6,
        OpenEpisode = 7,
        EnterToLevel = 8,
        AllInteractionObjectsConsumedForQuestsCollected = 9,
        InteractionObjectBuilded = 10,
        SocialNetworkConnected = 11,
        EnoughConsumableTrigger = 12,
        TutorActivated = 13,
        DialogComplete = 14,
        TutorialEvent = 15
    }
}
