using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Symmetric encryption of the saved data (profile, gold): AES-256 in CBC mode,
/// the key derived from the pass phrase with PBKDF2 and a random salt.
/// The cipher text is Base64 of salt + IV + encrypted bytes.
/// A cipher text that cannot be read throws FormatException, which the callers catch.
/// </summary>
public static class StringCipher
{
	private const int SaltSize = 16;
	private const int KeySize = 32;
	private const int Iterations = 1000;

	public static string Encrypt(string plainText, string passPhrase)
	{
		if (string.IsNullOrEmpty(plainText))
			return string.Empty;

		byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
		byte[] key = Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			aes.GenerateIV();
			byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
			byte[] cipherBytes = aes.EncryptCbc(plainBytes, aes.IV, PaddingMode.PKCS7);

			byte[] result = new byte[salt.Length + aes.IV.Length + cipherBytes.Length];
			Buffer.BlockCopy(salt, 0, result, 0, salt.Length);
			Buffer.BlockCopy(aes.IV, 0, result, salt.Length, aes.IV.Length);
			Buffer.BlockCopy(cipherBytes, 0, result, salt.Length + aes.IV.Length, cipherBytes.Length);
			return Convert.ToBase64String(result);
		}
	}

	public static string Decrypt(string cipherText, string passPhrase)
	{
		if (string.IsNullOrEmpty(cipherText))
			return string.Empty;

		byte[] all = Convert.FromBase64String(cipherText.Trim());
		using (Aes aes = Aes.Create())
		{
			int ivSize = aes.BlockSize / 8;
			if (all.Length < SaltSize + ivSize + ivSize)
				throw new FormatException("StringCipher: cipher text too short");

			byte[] salt = new byte[SaltSize];
			byte[] iv = new byte[ivSize];
			byte[] cipherBytes = new byte[all.Length - SaltSize - ivSize];
			Buffer.BlockCopy(all, 0, salt, 0, SaltSize);
			Buffer.BlockCopy(all, SaltSize, iv, 0, ivSize);
			Buffer.BlockCopy(all, SaltSize + ivSize, cipherBytes, 0, cipherBytes.Length);

			aes.Key = Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
			try
			{
				return Encoding.UTF8.GetString(aes.DecryptCbc(cipherBytes, iv, PaddingMode.PKCS7));
			}
			catch (CryptographicException e)
			{
				throw new FormatException("StringCipher: " + e.Message, e);
			}
		}
	}
}
