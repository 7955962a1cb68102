namespace Welvalin.Arkanoid.LevelMessages.Enums
{
    public enum LevelMessageType
    {
        Dialog,
        InfoCard,
        ComixEffect
    }
}
