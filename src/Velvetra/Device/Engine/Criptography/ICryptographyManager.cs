namespace Velvetra.Device.Engine.Criptography
{
	/// <summary>
	/// Provides criptographic services that allows protect sensitive data.
	/// This interface defines services relevant to cryptography include protecting the confidentiality and integrity of sensitive data while at rest, or in transit over a network.
	/// </summary>
	public interface ICryptographyManager
	{
		/// <summary>
		/// Encrypts a string.
		/// </summary>
		/// <returns>The encrypted string.</returns>
		/// <param name="text">Text to be encrypted.</param>
		string EncryptString(string text);
		/// <summary>
		/// Decrypts a string.
		/// </summary>
		/// <returns>The decrypted string.</returns>
		/// <param name="text">Text to be decrypted.</param>
		string DecryptString(string text);
        /// <summary>
        /// This returns an MD5 digest of the string. Unlike EncryptString, the result is one-way,
        /// so DecryptString cannot turn it back into the input.
        /// </summary>
        string ComputeMD5(string str);

	}
}
