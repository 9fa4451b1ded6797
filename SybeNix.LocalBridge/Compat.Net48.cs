// net48 compat of this assembly: the [GeneratedRegex] implementations and the BCL
// members .NET Framework 4.8 lacks that the bridge calls.
#if NETFRAMEWORK
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SybeNix.LocalBridge
{
    internal static partial class RegexSource
    {
        internal static partial Regex SessionToken() => new(@"^[A-Za-z0-9_-]{43}$", RegexOptions.CultureInvariant);
        internal static partial Regex Target() => new(@"^[A-Za-z][A-Za-z0-9._-]{0,63}$", RegexOptions.CultureInvariant);
        internal static partial Regex Placeholder() => new(@"\{\{(?<name>[A-Za-z][A-Za-z0-9._-]{0,63})\}\}", RegexOptions.CultureInvariant);
        internal static partial Regex Extension() => new(@"^\.[a-z0-9][a-z0-9._-]{0,15}$", RegexOptions.CultureInvariant);
    }

    public sealed partial class BridgeRequestHandler
    {
        private static partial Regex RequestIdPattern() => new("^[A-Za-z0-9._:-]{1,128}$", RegexOptions.CultureInvariant);
    }

    internal static class LocalBridgeNet48Compat
    {
        private static readonly char[] Separators = [Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar];
        private static readonly StringComparison PathComparison =
            Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        extension(Path)
        {
            /// <summary>Rooted with a drive and separator or UNC on Windows, rooted at "/" elsewhere.</summary>
            public static bool IsPathFullyQualified(string path) =>
                Path.DirectorySeparatorChar == '/'
                    ? path.StartsWith("/", StringComparison.Ordinal)
                    : (path.Length >= 3 && char.IsLetter(path[0]) && path[1] == ':' && Array.IndexOf(Separators, path[2]) >= 0) ||
                      (path.Length >= 2 && Array.IndexOf(Separators, path[0]) >= 0 && Array.IndexOf(Separators, path[1]) >= 0);

            public static string GetRelativePath(string relativeTo, string path)
            {
                var from = Path.GetFullPath(relativeTo).TrimEnd(Separators).Split(Separators);
                var to = Path.GetFullPath(path).TrimEnd(Separators).Split(Separators);
                var common = 0;
                while (common < from.Length && common < to.Length && string.Equals(from[common], to[common], PathComparison))
                {
                    common++;
                }

                // Another drive or share has no relative form: the full path is returned.
                if (common == 0)
                {
                    return Path.GetFullPath(path);
                }

                var relative = string.Join(
                    Path.DirectorySeparatorChar.ToString(),
                    Enumerable.Repeat("..", from.Length - common).Concat(to.Skip(common)));
                return relative.Length == 0 ? "." : relative;
            }

            public static string TrimEndingDirectorySeparator(string path) =>
                path.Length > 1 && Array.IndexOf(Separators, path[path.Length - 1]) >= 0 && Path.GetPathRoot(path) != path
                    ? path.Substring(0, path.Length - 1)
                    : path;

            public static bool EndsInDirectorySeparator(string path) =>
                path.Length > 0 && Array.IndexOf(Separators, path[path.Length - 1]) >= 0;
        }

        extension(ProcessStartInfo startInfo)
        {
            public ArgumentAppender ArgumentList => new(startInfo);
        }

        /// <summary>net48 stops a process tree with taskkill on Windows; elsewhere only the program itself.</summary>
        public static void Kill(this Process process, bool entireProcessTree)
        {
            if (!entireProcessTree || Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                process.Kill();
                return;
            }

            using var killer = Process.Start(new ProcessStartInfo("taskkill", $"/T /F /PID {process.Id}")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            });
            killer?.WaitForExit();
        }

        /// <summary>Adds one argument to Arguments, quoted by the rules the Windows and Mono command-line parsers undo.</summary>
        internal readonly struct ArgumentAppender(ProcessStartInfo startInfo)
        {
            public void Add(string argument) =>
                startInfo.Arguments = (string.IsNullOrEmpty(startInfo.Arguments) ? string.Empty : startInfo.Arguments + " ") + Quote(argument);

            private static string Quote(string argument)
            {
                if (argument.Length > 0 && argument.IndexOfAny([' ', '\t', '\n', '\v', '"']) < 0)
                {
                    return argument;
                }

                var quoted = new StringBuilder("\"");
                for (var i = 0; i < argument.Length; i++)
                {
                    var backslashes = 0;
                    while (i < argument.Length && argument[i] == '\\')
                    {
                        backslashes++;
                        i++;
                    }

                    if (i == argument.Length)
                    {
                        quoted.Append('\\', backslashes * 2);
                        break;
                    }

                    quoted.Append('\\', argument[i] == '"' ? backslashes * 2 + 1 : backslashes).Append(argument[i]);
                }

                return quoted.Append('"').ToString();
            }
        }
    }
}
#endif
