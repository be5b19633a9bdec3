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
			using (SHA256 sha = SHA256.Create())
			{
				_key = sha.ComputeHash(Encoding.UTF8.GetBytes(secret));
			}
		}

		public string EncryptString(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				aes.GenerateIV();
				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] cipher;
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
				}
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
				byte[] iv = new byte[ivLength];
				Array.Copy(data, iv, ivLength);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength));
				}
			}
		}

		public string ComputeMD5(string str)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
				return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
			}
		}
	}
}
