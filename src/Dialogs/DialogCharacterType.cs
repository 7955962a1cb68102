namespace Welvalin.Dialogs
{
    public enum DialogCharacterType
    {
        Ball = 0,
        King = 1
    }
}
