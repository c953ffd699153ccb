using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Symmetric encryption of the saved data (profile, gold): AES-256-GCM, the key derived from the pass phrase
/// with PBKDF2 and a random salt, so that a wrong pass phrase or a damaged text never reads back.
/// The cipher text is Base64 of salt + nonce + tag + encrypted bytes.
/// A cipher text that cannot be read throws FormatException, which the callers catch.
/// </summary>
public static class StringCipher
{
	private const int SaltSize = 16;
	private const int NonceSize = 12;
	private const int TagSize = 16;
	private const int KeySize = 32;
	private const int Iterations = 1000;

	public static string Encrypt(string plainText, string passPhrase)
	{
		if (string.IsNullOrEmpty(plainText))
			return string.Empty;

		byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
		byte[] all = new byte[SaltSize + NonceSize + TagSize + plainBytes.Length];
		RandomNumberGenerator.Fill(new Span<byte>(all, 0, SaltSize + NonceSize));
		using (AesGcm aes = new AesGcm(Key(passPhrase, all), TagSize))
		{
			aes.Encrypt(new Span<byte>(all, SaltSize, NonceSize), plainBytes,
				new Span<byte>(all, SaltSize + NonceSize + TagSize, plainBytes.Length), new Span<byte>(all, SaltSize + NonceSize, TagSize));
		}
		return Convert.ToBase64String(all);
	}

	public static string Decrypt(string cipherText, string passPhrase)
	{
		if (string.IsNullOrEmpty(cipherText))
			return string.Empty;

		byte[] all = Convert.FromBase64String(cipherText.Trim());
		if (all.Length < SaltSize + NonceSize + TagSize)
			throw new FormatException("StringCipher: cipher text too short");

		byte[] plainBytes = new byte[all.Length - SaltSize - NonceSize - TagSize];
		try
		{
			using (AesGcm aes = new AesGcm(Key(passPhrase, all), TagSize))
			{
				aes.Decrypt(new Span<byte>(all, SaltSize, NonceSize), new Span<byte>(all, SaltSize + NonceSize + TagSize, plainBytes.Length),
					new Span<byte>(all, SaltSize + NonceSize, TagSize), plainBytes);
			}
		}
		catch (CryptographicException e)
		{
			throw new FormatException("StringCipher: " + e.Message, e);
		}
		return Encoding.UTF8.GetString(plainBytes);
	}

	// the key from the pass phrase and the salt at the start of the cipher text
	private static byte[] Key(string passPhrase, byte[] all)
	{
		byte[] salt = new byte[SaltSize];
		Buffer.BlockCopy(all, 0, salt, 0, SaltSize);
		return Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
	}
}
