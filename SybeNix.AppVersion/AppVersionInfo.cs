using System;
using System.Diagnostics;
using System.Reflection;

namespace SybeNix.AppVersion
{
	/// <summary>
	///     Klasse, um die Versionsinformationen der Anwendung zu ermitteln.
	/// </summary>
	public static class AppVersionInfo
	{
		/// <summary>
		/// The core of the application name, typically the product name.
		/// </summary>
		public static string AppNameCore => "SybeNix Management";

		/// <summary>
		/// The full application name, including the product name and version number.
		/// </summary>
		public static string AppName => $"{AppNameCore} {VersionMajor}";
		
		/// <summary>
		/// The major version number of the current application.
		/// </summary>
		public static int VersionMajor => Version.Major;

		/// <summary>
		/// The current version of the application.
		/// </summary>
		public static global::System.Version Version => typeof(AppVersionInfo).Assembly.GetName().Version ?? new global::System.Version();

		/// <summary>
		/// The version of the current application as specified in the assembly file.
		/// </summary>
		public static global::System.Version FileVersion
		{
			// Reads the version resource of the assembly file on disk, which is separate from the
			// assembly metadata version returned by Version.
			get
			{
				var versionInfo = FileVersionInfo.GetVersionInfo(typeof(AppVersionInfo).Assembly.Location);
				return versionInfo.FileVersion != null
					? new global::System.Version(versionInfo.FileVersion)
					: new global::System.Version();
			}
		}

		/// <summary>
		/// The path to the current application assembly.
		/// </summary>
		public static string Location => typeof(AppVersionInfo).Assembly.Location;
	}
}
