namespace Welvalin.Shared.Scripts.Settings
{
    public class FacebookAppSettings
    {
        public string Name { get; set; }
        public string AppId { get; set; }
        public string ClientToken { get; set; }
    }
}
