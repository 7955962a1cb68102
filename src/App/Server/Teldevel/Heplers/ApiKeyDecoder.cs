/*
 * Reversible XOR cipher: each character is XORed with the key character at its index modulo the
 * key length, so index 4 with a 3-character key uses key[1]. The result is carried as UTF-8
 * Base64, and an empty key throws DivideByZeroException at the modulo.
 */
using System;
using System.Text;
using Welvalin.App.Server.Teldevel.Interfaces;

namespace Welvalin.App.Server.Teldevel.Heplers
{
	public class ApiKeyDecoder : IApiKeyDecoder
	{
		public string Encrypt(string key, string text) {
			StringBuilder result = new StringBuilder();
			
			for(var i = 0; i < text.Length; i++) {
				result.Append((char) (text[i] ^ key[i % key.Length]));
			}

			byte[] bytes = Encoding.UTF8.GetBytes(result.ToString());
			return Convert.ToBase64String(bytes);
		}

		public string Decrypt(string key, string text) {
			byte[] bytes = Convert.FromBase64String(text);
			text = Encoding.UTF8.GetString(bytes);
			
			StringBuilder result = new StringBuilder();
			
			for(var i = 0; i < text.Length; i++) {
				result.Append((char) (text[i] ^ key[i % key.Length]));
			}

			return result.ToString();
		}
	}
}
