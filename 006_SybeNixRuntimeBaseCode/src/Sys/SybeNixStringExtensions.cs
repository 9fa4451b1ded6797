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
			// Result is exactly maxLength characters including the ellipsis, e.g. "abcdefgh" with
			// 5 gives "abcd…"; maxLength must be at least 1.
			return s.Substring(0, maxLength - 1) + "…";
		}

		public static string TrimGuidFromFileName(this string @this)
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(@this);
			string extension = Path.GetExtension(@this);
			int num = @this.LastIndexOf('_');
			int num2 = @this.LastIndexOf('-');
			// A 32-character tail after the last underscore or hyphen is taken as a GUID without
			// dashes and dropped. Positions come from the full string but lengths from the bare
			// name, so this only lines up when the input has no directory part.
			if (num > -1 && fileNameWithoutExtension.Length - (num + 1) == 32)
			{
				fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, num);
			}
			if (num2 > -1 && fileNameWithoutExtension.Length - (num2 + 1) == 32)
			{
				fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, num2);
			}
			return fileNameWithoutExtension + extension;
		}
	}
}
