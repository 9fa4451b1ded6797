/*
 * Thin guard around StringCipher. Null, empty or whitespace-only input is returned unchanged
 * without needing a passphrase, while a blank passphrase for real input throws
 * ArgumentOutOfRangeException before any cipher work.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Encryption
{
	internal static class CoreProtector
	{
		public static string Protect(string unprotectedInput, string passPhrase)
		{
			if (string.IsNullOrWhiteSpace(unprotectedInput))
			{
				return unprotectedInput;
			}
			if (string.IsNullOrWhiteSpace(passPhrase))
			{
				throw new ArgumentOutOfRangeException("passPhrase");
			}
			return StringCipher.Encrypt(unprotectedInput, passPhrase);
		}

		public static string UnProtect(string protectedInput, string passPhrase)
		{
			if (string.IsNullOrWhiteSpace(protectedInput))
			{
				return protectedInput;
			}
			if (string.IsNullOrWhiteSpace(passPhrase))
			{
				throw new ArgumentOutOfRangeException("passPhrase");
			}
			return StringCipher.Decrypt(protectedInput, passPhrase);
		}
	}
}
