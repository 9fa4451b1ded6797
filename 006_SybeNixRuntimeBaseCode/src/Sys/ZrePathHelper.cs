using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SybeNix.RuntimeBase.Code.Sys
{
	public sealed class ZrePathHelper
	{
		public static string ShortenPathName(string pathName, int maximumPathLength)
		{
			if (string.IsNullOrEmpty(pathName))
			{
				return pathName;
			}
			// Trimming happens before the length check, so a result may be shorter than the input
			// even when nothing is elided.
			pathName = pathName.Trim();
			if (pathName.Length <= maximumPathLength)
			{
				return pathName;
			}
			string? pathRoot = Path.GetPathRoot(pathName);
			// Roots longer than a drive root such as "C:\" (UNC shares) come back without a
			// trailing separator, so one is added before splitting.
			if (pathRoot?.Length > 3)
			{
				pathRoot = pathRoot + Path.DirectorySeparatorChar;
			}
			string[] array = pathName.Substring(pathRoot!.Length).Split(new char[2]
			{
				Path.DirectorySeparatorChar,
				Path.AltDirectorySeparatorChar
			});
			int num = array.GetLength(0) - 1;
			if (array.GetLength(0) == 1)
			{
				if (array[0].Length > 5)
				{
					if (pathRoot!.Length + 6 >= maximumPathLength)
					{
						return pathRoot + array[0].Substring(0, 3) + "…";
					}
					return pathName.Substring(0, maximumPathLength - 3) + "…";
				}
				return pathName;
			}
			int num4;
			// When even root, "…\" and the file name do not fit, all folders go and the file name
			// itself is cut.
			if (pathRoot!.Length + 4 + array[num].Length > maximumPathLength)
			{
				pathRoot = pathRoot + "…" + @"\";
				int num2 = array[num].Length;
				if (num2 < 6)
				{
					return pathRoot + array[num];
				}
				int num3 = ((pathRoot.Length + 6 >= maximumPathLength) ? 3 : (maximumPathLength - pathRoot.Length - 3));
				num4 = num3;
				return pathRoot + array[num].Substring(0, num4) + "…";
			}
			if (array.GetLength(0) == 2)
			{
				return pathRoot + @"…\" + array[1];
			}
			int num5 = 0;
			int num6 = 0;
			for (int i = 0; i < num; i++)
			{
				if (array[i].Length > num5)
				{
					num6 = i;
					num5 = array[i].Length;
				}
			}
			// Starts by eliding the longest folder; the +3 covers "…\" replacing it. Neighbouring
			// folders are then dropped alternately left and right until it fits or none remain.
			int num7 = pathName.Length - num5 + 3;
			int num8 = num6 + 1;
			while (num7 > maximumPathLength)
			{
				if (num6 > 0)
				{
					int num9 = num6 - 1;
					num6 = num9;
					num7 -= array[num9].Length - 1;
				}
				if (num7 <= maximumPathLength)
				{
					break;
				}
				if (num8 < num)
				{
					int num9 = num8;
					num8 = num9 + 1;
					num7 -= array[num9].Length - 1;
				}
				if (num6 == 0 && num8 == num)
				{
					break;
				}
			}
			// Separators are always rebuilt as backslashes, whatever the input used.
			for (int j = 0; j < num6; j++)
			{
				pathRoot = pathRoot + array[j] + @"\";
			}
			pathRoot += @"…\";
			for (int k = num8; k < num; k++)
			{
				pathRoot = pathRoot + array[k] + @"\";
			}
			return pathRoot + array[num];
		}

		private static string[] PrepareExtensions(IEnumerable<string>? extensions)
		{
			if (extensions != null)
			{
				// Normalises entries such as "*.TXT" or ".txt" to "txt".
				return extensions.Select((string e) => e.Trim('.', '*', ' ').ToLowerInvariant()).ToArray();
			}
			return Array.Empty<string>();
		}

		public static string[] MakeExtensionsArray(string raw)
		{
			if (!string.IsNullOrEmpty(raw))
			{
				return PrepareExtensions(raw.Split(new string[5] { ";", " ", "|", Environment.NewLine, "," }, StringSplitOptions.RemoveEmptyEntries));
			}
			return Array.Empty<string>();
		}

		public static string CombineExtensionsArray(IEnumerable<string>? extensions)
		{
			if (extensions != null)
			{
				return string.Join(";", PrepareExtensions(extensions));
			}
			return string.Empty;
		}
	}
}
