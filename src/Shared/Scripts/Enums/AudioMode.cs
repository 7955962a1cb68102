namespace Welvalin.Shared.Scripts.Enums
{
    public enum AudioMode
    {
        On = 0,
        Off = 1
    }
}
