namespace Welvalin.App.Server.Teldevel.Interfaces
{
    public interface IApiKeyDecoder
    {
        string Decrypt(string key, string text);
    }
}
