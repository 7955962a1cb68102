namespace Welvalin.Services.DevToDevStatistic.Enums
{
    public enum FinishLevelStatus
    {
        Exit,
        True,
        False
    }
}
