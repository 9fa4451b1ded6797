/*
 * Encrypts and decrypts strings with DES, using a fixed built-in key and IV. Encrypt turns UTF-8
 * text into Base64 cipher text. Decrypt reverses it and returns input that cannot be Base64 of a
 * valid length unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.Runtime.Code.Helper;

public static class CryptoHelper
{
	private static readonly byte[] Iv = [0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88];

	private const string CryptKey = "KEYHERE0";

	public static string Decrypt(string stringToDecrypt)
	{
		if (string.IsNullOrWhiteSpace(stringToDecrypt))
		{
			return stringToDecrypt;
		}
		// Length times six bits is a whole number of bytes only when the length is a multiple of
		// four. Eight characters give 48 bits, which is 6 bytes, and pass; six characters give 36
		// bits and are returned as they are.
		if (stringToDecrypt.Length * 6 % 8 != 0)
		{
			return stringToDecrypt;
		}

		byte[] key = Encoding.UTF8.GetBytes(CryptKey);
		using DESCryptoServiceProvider desCryptoServiceProvider = new();
		byte[] array = Convert.FromBase64String(stringToDecrypt);
		using (MemoryStream memoryStream = new())
		{
			using ICryptoTransform decryptor = desCryptoServiceProvider.CreateDecryptor(key, Iv);
			using CryptoStream cryptoStream = new(memoryStream, decryptor, CryptoStreamMode.Write);
			cryptoStream.Write(array, 0, array.Length);
			// Finishes the last block and its padding; a wrong key or damaged cipher text makes
			// this throw, and PasswordHelper catches that.
			cryptoStream.FlushFinalBlock();
			return Encoding.UTF8.GetString(memoryStream.ToArray());
		}
	}

	public static string Encrypt(string stringToEncrypt)
	{
		byte[] key = Encoding.UTF8.GetBytes(CryptKey);
		using DESCryptoServiceProvider desCryptoServiceProvider = new();
		byte[] bytes = Encoding.UTF8.GetBytes(stringToEncrypt);
		using MemoryStream memoryStream = new();
		using ICryptoTransform encryptor = desCryptoServiceProvider.CreateEncryptor(key, Iv);
		using CryptoStream cryptoStream = new(memoryStream, encryptor, CryptoStreamMode.Write);
		cryptoStream.Write(bytes, 0, bytes.Length);
		cryptoStream.FlushFinalBlock();
		return Convert.ToBase64String(memoryStream.ToArray());
	}
}
