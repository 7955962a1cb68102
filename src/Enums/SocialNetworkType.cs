namespace Welvalin.Enums
{
    public enum SocialNetworkType
    {
        Facebook = 0,
        GameCenter = 1,
        GooglePlay = 2
    }
}
