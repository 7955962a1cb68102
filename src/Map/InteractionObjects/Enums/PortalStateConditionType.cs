namespace Welvalin.Map.InteractionObjects.Enums
{
    public enum PortalStateConditionType
    {
        InteractionBuildingWorking = 0,
        LevelCompleted = 1
    }
}
