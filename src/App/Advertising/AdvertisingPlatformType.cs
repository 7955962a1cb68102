namespace Welvalin.App.Advertising
{
    public enum AdvertisingPlatformType
    {
        TapDaq = 0,
        PolySdk = 1
    }
}
