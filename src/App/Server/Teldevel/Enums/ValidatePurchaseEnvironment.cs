namespace Welvalin.App.Server.Teldevel.Enums
{
    public enum ValidatePurchaseEnvironment
    {
        Production = 0
    }
}
