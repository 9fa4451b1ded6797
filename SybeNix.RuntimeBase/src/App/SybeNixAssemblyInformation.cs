using System.Reflection;
using SybeNix.AppVersion;

namespace SybeNix.RuntimeBase.Code.App
{
	/// <summary>
	/// Where the running program lives and which version it is.
	/// </summary>
	public static class SybeNixAssemblyInformation
	{
		public static string EntryAssemblyLocation => Assembly.GetEntryAssembly()?.Location ?? string.Empty;

		/// <summary>
		/// The program version without trailing ".0" parts, e.g. "7.1" for 7.1.0.0.
		/// </summary>
		public static string ApplicationBuildVersionShort
		{
			get
			{
				string version = AppVersionInfo.Version.ToString();
				while (version.EndsWith(".0"))
				{
					version = version.Substring(0, version.Length - ".0".Length);
				}
				return version;
			}
		}
	}
}
