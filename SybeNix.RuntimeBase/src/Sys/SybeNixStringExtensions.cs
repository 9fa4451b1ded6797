/*
 * String helpers that cut text to a length with an ellipsis and strip a 32-character suffix from
 * file names.
 */
using System.IO;

namespace SybeNix.RuntimeBase.Code.Sys
{
	public static class SybeNixStringExtensions
	{
		public static string MakeNumLength(this string s, int maxLength)
		{
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}
			if (s.Length <= maxLength)
			{
				return s;
			}
			// The result is exactly maxLength characters: "abcdef" with 4 gives "abc…". maxLength
			// must be at least 1 when truncation happens.
			return s.Substring(0, maxLength - 1) + "…";
		}

		public static string TrimGuidFromFileName(this string @this)
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(@this);
			string extension = Path.GetExtension(@this);
			int underscoreIndex = @this.LastIndexOf('_');
			int hyphenIndex = @this.LastIndexOf('-');
			// For example, "report_" plus 32 characters plus ".pdf" gives "report.pdf". The hyphen
			// check then runs against the already shortened name.
			if (underscoreIndex > -1 && fileNameWithoutExtension.Length - (underscoreIndex + 1) == 32)
			{
				fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, underscoreIndex);
			}
			if (hyphenIndex > -1 && fileNameWithoutExtension.Length - (hyphenIndex + 1) == 32)
			{
				fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, hyphenIndex);
			}
			return fileNameWithoutExtension + extension;
		}
	}
}
