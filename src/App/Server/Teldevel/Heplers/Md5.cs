using System;
using System.Security.Cryptography;
using System.Text;
namespace Welvalin.App.Server.Teldevel.Heplers
{
    public class Md5
    {
        private static MD5 _md5Hash;
        private static MD5 Md5Hash => _md5Hash ?? (_md5Hash = MD5.Create());

        public static string Hash(string input)
        {
            var data = Md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sb = new StringBuilder();
            for (var i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }
            return sb.ToString();
        }

        public static bool Compare(string @string, string hash)
        {
            var hashOfString = Hash(@string);
  
            var comparer = StringComparer.OrdinalIgnoreCase;

            return 0 == comparer.Compare(hashOfString, hash);
        }
    }
}
