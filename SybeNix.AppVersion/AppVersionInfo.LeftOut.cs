/*
 * Reports the program's display name and version numbers, read on each access from the assembly
 * holding this class; AppName appends VersionMajor, taken from the assembly Version.
 */
using System;
using System.Diagnostics;

namespace SybeNix.AppVersion {
    public static class AppVersionInfo {
        public static string AppNameCore => "SybeNix Management";
        public static string AppName => $"{AppNameCore} {VersionMajor}";

        public static int VersionMajor => Version.Major;
        /// <summary>
        /// A null assembly version falls back to 0.0, so AppName reads "SybeNix Management 0".
        /// </summary>
        public static Version Version => typeof(AppVersionInfo).Assembly.GetName().Version ?? new Version();
        public static Version FileVersion {
            get {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(typeof(AppVersionInfo).Assembly.Location);
                // A missing file version yields 0.0, while a string not in major.minor form makes
                // the Version constructor throw.
                return info.FileVersion != null ? new Version(info.FileVersion) : new Version();
            }
        }
        public static string Location => typeof(AppVersionInfo).Assembly.Location;
    }
}
