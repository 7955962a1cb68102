namespace Welvalin.Level.Scenes.Scripts
{
    public enum BallAnimationState
    {
        Win,
        IdleWin,
        Lose
    }
}
