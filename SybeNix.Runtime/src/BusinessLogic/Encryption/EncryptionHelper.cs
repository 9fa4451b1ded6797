/*
 * Encrypts and decrypts configuration-style strings with a passphrase taken from the trimmed
 * PassPhrase app setting, or from a built-in constant when that setting is missing or blank.
 * Protect and Unprotect pass text straight to CoreProtector. CheckProtect can wrap the result in
 * [enc: and :enc] markers, and CheckUnprotect finds such markers and decrypts only the text
 * between them.
 */
using System;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.Runtime.Code.BusinessLogic.Encryption
{
	public static class EncryptionHelper
	{
		private static string corePassPhrase => FlexibleConfigurationManager.AppSettings["PassPhrase"]?.Trim();

		private static string PassPhrase
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(corePassPhrase))
				{
					return corePassPhrase;
				}
				return "PASSPHRASE_PLACEHOLDER";
			}
		}

		private const string Prefix = "[enc:";

		private const string Suffix = ":enc]";

		public static string Protect(string unprotectedInput)
		{
			if (!string.IsNullOrEmpty(unprotectedInput))
			{
				return CoreProtector.Protect(unprotectedInput, PassPhrase);
			}
			return unprotectedInput;
		}

		public static string Unprotect(string protectedInput)
		{
			if (!string.IsNullOrEmpty(protectedInput))
			{
				return CoreProtector.UnProtect(protectedInput, PassPhrase);
			}
			return protectedInput;
		}

		public static string CheckUnprotect(string fullInput)
		{
			if (string.IsNullOrEmpty(fullInput))
			{
				return fullInput;
			}
			// Uses the first prefix and the first suffix, ignoring case. For example,
			// "a[enc:XYZ:enc]b" gives prefix 1 and suffix 9, so "XYZ" is decrypted and placed back
			// between "a" and "b". Any second marked section is left as it is.
			int num = fullInput.IndexOf("[enc:", StringComparison.OrdinalIgnoreCase);
			int num2 = fullInput.IndexOf(":enc]", StringComparison.OrdinalIgnoreCase);
			if (num >= 0)
			{
				if (num2 >= num + "[enc:".Length)
				{
					string input = fullInput.Substring(num + "[enc:".Length, num2 - (num + "[enc:".Length));
					string text = Unprotect(input);
					string arg = fullInput.Substring(0, num);
					string arg2 = fullInput.Substring(num2 + ":enc]".Length);
					return $"{arg}{text}{arg2}";
				}
				// Also reached when the suffix appears only before the prefix.
				throw new Exception("Präfix '[enc:' gefunden, aber kein Suffix ':enc]'.");
			}
			if (num2 >= 0)
			{
				throw new Exception("Suffix ':enc]' gefunden, aber kein Präfix '[enc:'.");
			}
			return fullInput;
		}

		public static string CheckProtect(string unprotectedInput, bool wantProtect, bool addPlaceholders)
		{
			if (string.IsNullOrWhiteSpace(unprotectedInput) || !wantProtect)
			{
				return unprotectedInput;
			}
			string text = Protect(unprotectedInput);
			if (!addPlaceholders)
			{
				return text;
			}
			return "[enc:" + text + ":enc]";
		}
	}
}
