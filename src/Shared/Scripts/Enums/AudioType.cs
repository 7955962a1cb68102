namespace Welvalin.Shared.Scripts.Enums
{
    public enum AudioType
    {
        Music,
        Effects
    }
}
