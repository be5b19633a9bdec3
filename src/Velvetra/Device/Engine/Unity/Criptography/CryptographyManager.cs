using System;
using System.Security.Cryptography;
using System.Text;
using Velvetra.Device.Engine.Criptography;

namespace Velvetra.Device.Engine.Unity.Criptography
{
	/// <summary>
	/// AES (CBC) with a 256-bit key derived from a secret such as the product key and device id.
	/// Each result is a random IV followed by the cipher text, as Base64, so it survives UTF-8.
	/// </summary>
	public class CryptographyManager : ICryptographyManager
	{
		private readonly byte[] _key;

		public CryptographyManager(string secret)
		{
			_key = SHA256.HashData(Encoding.UTF8.GetBytes(secret));
		}

		public string EncryptString(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
				byte[] result = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(result, 0);
				cipher.CopyTo(result, aes.IV.Length);
				return Convert.ToBase64String(result);
			}
		}

		public string DecryptString(string text)
		{
			byte[] data = Convert.FromBase64String(text);
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				int ivLength = aes.BlockSize / 8;
				return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength)));
			}
		}

		public string ComputeMD5(string str)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str))).ToLowerInvariant();
		}
	}
}
