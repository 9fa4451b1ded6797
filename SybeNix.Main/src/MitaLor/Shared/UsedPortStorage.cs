using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MitaLor.Shared
{
	/// <summary>
	/// Each running instance writes one temp file per port it uses, named with its process ID and
	/// port, so other processes can list the instances and read their key/value details.
	/// </summary>
	internal static class UsedPortStorage
	{
		private const string FileNameFormat = "garravio.{0}.{1}.tmp"; // PID / Port
		private const string FileNameSearchPattern = "garravio.*.tmp"; // PID / Port
		private const string FileNameRegexPattern = "^garravio\\.(\\d+)\\.(\\d+)$"; // PID / Port
		public const string KnownKeyProjectUniqueID = "ProjectUniqueID";
		public const string KnownKeyProjectFolderPath = "ProjectFolderPath";

		// Pro Zeile ist ein Key und/oder ein Value zu finden
		private const string Sep = ":="; // Trenner

		private static string getFolderPath()
		{
			return Path.GetTempPath();
		}

		private static string getFileName(int port)
		{
			// The name includes the current process ID, so ClearUsedPort only ever removes this
			// process's own file for that port.
			String res = string.Format(FileNameFormat, Process.GetCurrentProcess().Id, port);
			return res;
		}

		public static void StoreUsedPort(int port, Dictionary<string, string> content = null)
		{
			string folderpath = getFolderPath();
			Directory.CreateDirectory(folderpath);
			string filename = getFileName(port);
			File.WriteAllText(Path.Combine(folderpath, filename), SerializeDic(content));
		}

		private static string SerializeDic(Dictionary<string, string> dic)
		{
			if (dic == null || dic.Count <= 0)
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();
			foreach (var item in dic)
			{
				// Writes one "key := value" line per entry. A value containing a line break or the
				// separator does not read back unchanged.
				sb.AppendLine($"{item.Key} {Sep} {item.Value}");
			}

			// Trimming drops the final line break. A null or empty dictionary writes an empty
			// file.
			return sb.ToString().Trim();
		}

		private static Dictionary<string, string> DeserializeDic(string content)
		{
			Dictionary<string, string> res = new Dictionary<string, string>();
			if (!string.IsNullOrWhiteSpace(content))
			{
				content = content.Trim();
				using (StringReader sr = new StringReader(content))
				{
					while (true)
					{
						string line = sr.ReadLine();
						if (line == null)
						{
							break;
						}

						line = line.Trim();

						// "ProjectUniqueID := abc" splits into "ProjectUniqueID " and " abc",
						// giving key "ProjectUniqueID" and value "abc". A line without the
						// separator maps the key to itself, and a repeated key keeps the last
						// value.
						string[] splitted = line.Split(new[] { Sep }, StringSplitOptions.None);

						// Key oder Key=Value
						res[splitted[0].Trim()] = (splitted.Length switch
						{
							>= 2 => splitted[1].Trim(),
							1 => splitted[0].Trim(),
							_ => res[splitted[0].Trim()]
						});
					}
				}
			}

			return res;
		}

		public static void ClearUsedPort(int port)
		{
			string folderpath = getFolderPath();
			string filename = getFileName(port);
			string path = Path.Combine(folderpath, filename);
			// A missing file is not an error.
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Gets ContentValueByKey
		/// </summary>
		/// <param name="info">Info</param>
		/// <param name="key">Key (Ordinal Ignore case in internal dic)</param>
		public static string GetContentValueByKey(this ProcessPortInfo info, string key)
		{
			if (info?.Content == null
				|| info.Content.Count <= 0
				|| string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}

			// This lookup ignores case, but the dictionary's own keys do not. If two keys differ
			// only in case, the first one enumerated wins. A missing key gives an empty string.
			var item = info.Content.FirstOrDefault(p => p.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
			return item.Value ?? string.Empty;
		}

		public static IEnumerable<ProcessPortInfo> GetProcessPortInfos()
		{
			// Matching runs on the name without ".tmp", so "garravio.123.8080" matches. Files of other
			// and exited processes are included, names that don't fit the pattern are skipped, and
			// digit groups beyond the int range throw. ToArray reads every file right away.
			return Directory.GetFiles(getFolderPath(), FileNameSearchPattern)
				.Select(file => new { file, name = Path.GetFileNameWithoutExtension(file) })
				.Select(t => new { t, match = Regex.Match(t.name, FileNameRegexPattern, RegexOptions.Singleline) })
#pragma warning disable S3220
				.Where(t => t.match.Success)
				.Select(t => new ProcessPortInfo
				{
					ProcessID = Convert.ToInt32(t.match.Groups[1].Value), // Process ID
					Port = Convert.ToInt32(t.match.Groups[2].Value), // Port
					Content = DeserializeDic(File.ReadAllText( t.t.file))
				})
				.ToArray();
#pragma warning restore S3220
		}

		/// <summary>
		/// Port Folder Content/Storage object
		/// </summary>
		public class ProcessPortInfo
		{
			public int ProcessID
			{
				get; internal set;
			}

			public int Port
			{
				get; internal set;
			}

			public Dictionary<string, string> Content
			{
				get;
				internal set;
			}
		}
	}
}
