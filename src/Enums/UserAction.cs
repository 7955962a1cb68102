namespace Welvalin.Enums
{
    public enum UserAction
    {
        InfoCardFireballShowed,
        InfoCardBonusShowed
    }
}
