namespace Welvalin.Bricks.King
{
    public enum ActionType
    {
        None = 0,
        Laught = 1,
        Anger = 2
    }
}
