namespace Welvalin.Level.Scenes.Scripts.Enums
{
    public enum LevelPhase
    {
        None,
        Intro,
        SelectBall,
        Game,
        BallDied,
        Win,
        Loose
    }
}
