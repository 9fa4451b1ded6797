/*
 * Password-based string encryption using BouncyCastle Rijndael with a 256-bit block in CBC mode
 * and PKCS7 padding. Encrypt draws a random 32-byte salt and a random 32-byte IV, then derives a
 * 32-byte key with PBKDF2 (HMAC-SHA1, 1000 iterations). It returns Base64 of salt, IV and
 * ciphertext joined in that order, and Decrypt splits that layout back apart at bytes 32 and 64. A
 * 5-byte text pads to one 32-byte block, giving 96 bytes, or 128 Base64 characters.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace SybeNix.Runtime.Code.BusinessLogic.Encryption
{
	internal static class StringCipher
	{
		private const int KeysizeBits = 256;

		private const int KeysizeBytes = 32;

		private const int Derivations = 1000;

		public static string Encrypt(string plainText, string passPhrase)
		{
			byte[] array = GenerateRandom256Bits();
			byte[] array2 = GenerateRandom256Bits();
			byte[] key = DeriveKey(passPhrase, array);
			byte[] bytes = Encoding.UTF8.GetBytes(plainText);
			byte[] array3 = ProcessCipher(encrypt: true, bytes, key, array2);
			byte[] value = array.Concat(array2).Concat(array3).ToArray();
			return Convert.ToBase64String(value);
		}

		public static string Decrypt(string cipherText, string passPhrase)
		{
			byte[] source = Convert.FromBase64String(cipherText);
			byte[] salt = source.Take(32).ToArray();
			byte[] iv = source.Skip(32).Take(32).ToArray();
			byte[] input = source.Skip(64).ToArray();
			byte[] key = DeriveKey(passPhrase, salt);
			byte[] bytes = ProcessCipher(encrypt: false, input, key, iv);
			return Encoding.UTF8.GetString(bytes);
		}

		private static byte[] ProcessCipher(bool encrypt, byte[] input, byte[] key, byte[] iv)
		{
			// The IV is 32 bytes because the Rijndael block here is 256 bits, not the 128 bits of
			// AES.
			PaddedBufferedBlockCipher paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
			paddedBufferedBlockCipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
			// GetOutputSize is an upper bound, so the result is trimmed to the bytes actually
			// written, which on decryption also drops the padding.
			byte[] array = new byte[paddedBufferedBlockCipher.GetOutputSize(input.Length)];
			int num = paddedBufferedBlockCipher.ProcessBytes(input, 0, input.Length, array, 0);
			num += paddedBufferedBlockCipher.DoFinal(array, num);
			return array.AsSpan(0, num).ToArray();
		}

		private static byte[] DeriveKey(string passPhrase, byte[] salt)
		{
			using Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passPhrase, salt, 1000, HashAlgorithmName.SHA1);
			return rfc2898DeriveBytes.GetBytes(32);
		}

		private static byte[] GenerateRandom256Bits()
		{
			byte[] array = new byte[32];
			RandomNumberGenerator.Fill(array);
			return array;
		}
	}
}
