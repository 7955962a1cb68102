namespace Welvalin.Level.Scenes.Scripts.Enums
{
    public enum DecorationType
    {
        Simple,
        Iron,
        Winter
    }
}
