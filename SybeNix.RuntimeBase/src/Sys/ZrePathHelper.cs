/*
 * Path and extension-list helpers. ShortenPathName keeps the root and the file name and replaces
 * middle directories with an ellipsis until the path fits a maximum length. The extension helpers
 * strip dots, asterisks and spaces from each entry, lowercase it, and split or join the list with
 * semicolons.
 */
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
			pathName = pathName.Trim();
			if (pathName.Length <= maximumPathLength)
			{
				return pathName;
			}
			string? pathRoot = Path.GetPathRoot(pathName);
			// Roots longer than 3 characters, such as UNC shares, get a trailing separator so the
			// split below does not begin with an empty part.
			if (pathRoot?.Length > 3)
			{
				pathRoot = pathRoot + Path.DirectorySeparatorChar;
			}
			string[] parts = pathName.Substring(pathRoot!.Length).Split(new char[2]
			{
				Path.DirectorySeparatorChar,
				Path.AltDirectorySeparatorChar
			});
			int fileNameIndex = parts.GetLength(0) - 1;
			// With no directories, a name over 5 characters is cut with an ellipsis. When the
			// limit is very small, only the root plus 3 characters is kept.
			if (parts.GetLength(0) == 1)
			{
				if (parts[0].Length > 5)
				{
					if (pathRoot!.Length + 6 >= maximumPathLength)
					{
						return pathRoot + parts[0].Substring(0, 3) + "…";
					}
					return pathName.Substring(0, maximumPathLength - 3) + "…";
				}
				return pathName;
			}
			// When root, ellipsis and file name together still overflow, all directories are
			// dropped and the file name itself is cut. For example, C:\dir\verylongfilename.txt
			// with a limit of 15 gives C:\…\verylong…, keeping 15 - 5 - 3 = 7 characters.
			if (pathRoot!.Length + 4 + parts[fileNameIndex].Length > maximumPathLength)
			{
				pathRoot = pathRoot + "…" + @"\";
				int fileNameLength = parts[fileNameIndex].Length;
				if (fileNameLength < 6)
				{
					return pathRoot + parts[fileNameIndex];
				}
				int keptLength = ((pathRoot.Length + 6 >= maximumPathLength) ? 3 : (maximumPathLength - pathRoot.Length - 3));
				return pathRoot + parts[fileNameIndex].Substring(0, keptLength) + "…";
			}
			if (parts.GetLength(0) == 2)
			{
				return pathRoot + @"…\" + parts[1];
			}
			// Elides the longest directory first, then widens the elided run alternately left and
			// right until the estimate fits or only the root and file name remain. For example,
			// C:\a\bbbbbbbbbb\cc\file.txt (27 characters) with a limit of 20 gives an estimate of
			// 27 - 10 + 3 = 20, which fits, so the result is C:\a\…\cc\file.txt.
			int longestLength = 0;
			int firstElidedIndex = 0;
			for (int i = 0; i < fileNameIndex; i++)
			{
				if (parts[i].Length > longestLength)
				{
					firstElidedIndex = i;
					longestLength = parts[i].Length;
				}
			}
			int shortenedLength = pathName.Length - longestLength + 3;
			int firstKeptAfterIndex = firstElidedIndex + 1;
			while (shortenedLength > maximumPathLength)
			{
				if (firstElidedIndex > 0)
				{
					int droppedIndex = firstElidedIndex - 1;
					firstElidedIndex = droppedIndex;
					shortenedLength -= parts[droppedIndex].Length - 1;
				}
				if (shortenedLength <= maximumPathLength)
				{
					break;
				}
				if (firstKeptAfterIndex < fileNameIndex)
				{
					int droppedIndex = firstKeptAfterIndex;
					firstKeptAfterIndex = droppedIndex + 1;
					shortenedLength -= parts[droppedIndex].Length - 1;
				}
				if (firstElidedIndex == 0 && firstKeptAfterIndex == fileNameIndex)
				{
					break;
				}
			}
			for (int j = 0; j < firstElidedIndex; j++)
			{
				pathRoot = pathRoot + parts[j] + @"\";
			}
			pathRoot += @"…\";
			for (int k = firstKeptAfterIndex; k < fileNameIndex; k++)
			{
				pathRoot = pathRoot + parts[k] + @"\";
			}
			return pathRoot + parts[fileNameIndex];
		}

		private static string[] PrepareExtensions(IEnumerable<string>? extensions)
		{
			if (extensions != null)
			{
				// For example, "*.PDF" and " .Txt " normalize to "pdf" and "txt".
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
