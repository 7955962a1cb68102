/*
 * Holds an app key and a secret key, set by the constructor and read-only afterward.
 */
namespace Welvalin.Shared.Scripts.Settings
{
    public class DevToDevSettings
    {
        public DevToDevSettings(string appKey, string secretKey)
        {
            AppKey = appKey;
            SecretKey = secretKey;
        }

        public string AppKey { get; private set; }
        public string SecretKey { get; private set; }
    }
}
