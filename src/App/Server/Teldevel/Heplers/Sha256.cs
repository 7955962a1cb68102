using System.Security.Cryptography;
using System.Text;

namespace Welvalin.App.Server.Teldevel.Heplers
{
    public class Sha256
    {
        private static SHA256Managed _sha256Hash;

        private static SHA256Managed Sha256Hash => _sha256Hash ?? (_sha256Hash = new SHA256Managed());

        public static string Hash(string input)
        {
            var builder = new StringBuilder();

            var bytes = Sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(input), 0, Encoding.UTF8.GetByteCount(input));
            foreach (var b in bytes)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}
