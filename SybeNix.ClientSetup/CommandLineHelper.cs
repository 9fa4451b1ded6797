/*
 * Reads the process's command-line arguments on every property access and turns them into setup
 * options. The /hidden and /silent switches are exact flags, /scparams is rewritten into shortcut
 * arguments, and the name=value switches for config, caspol, shortcuts and uninstallshortcuts are
 * mapped to true or false by convertToBoolean. Nothing is cached, so each read scans
 * Environment.GetCommandLineArgs again.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SybeNix.ClientSetup
{
    /// <summary>
    /// Helper für die Kommandozeilenparameter.
    /// </summary>
    internal static class CommandLineHelper
    {
        /// <summary>
        ///     A value indicating whether the setup should be invoked in silent mode.
        /// </summary>
        public static bool IsSilent
        {
            get
            {
                // /hidden implies silent, so an invisible run never waits for input. Both switches
                // are compared exactly and case-sensitively, so "/Silent" is not recognized.
                if (IsInvisible)
                    return true;

                return Environment.GetCommandLineArgs().Any(arg => arg == "/silent");
            }
        }

        /// <summary>
        ///     A value indicating whether the setup should be invisible.
        /// </summary>
        public static bool IsInvisible => Environment.GetCommandLineArgs().Any(arg => arg == "/hidden");

        /// <summary>
        ///     The shortcut parameters.
        /// </summary>
        public static string ShortcutParameters
        {
            get
            {
                var args = Environment.GetCommandLineArgs();
                foreach (var arg in args)
                {
                    // The first argument starting with /scparams wins; later ones are ignored.
                    if (arg.StartsWith("/scparams"))
                    {
                        // Example: /scparams="<-x> [y]" loses its prefix, then the '=' and spaces,
                        // then the outer quotes, leaving <-x> [y], which the replacements below
                        // turn into "-x" "y".
                        var result = arg.Substring("/scparams".Length).Trim().TrimStart('=').Trim();
                        if (result.Length > 1 && result.StartsWith("\"") && result.EndsWith("\""))
                            result = result.Substring(1, result.Length - 2);
                        else if (result.Length > 1 && result.StartsWith("'") && result.EndsWith("'"))
                            result = result.Substring(1, result.Length - 2);
                        // Angle and square brackets stand in for double quotes, which are hard to
                        // nest inside one command-line argument; escaped \" and \' are unescaped
                        // too.
                        result = result.Replace("\\\"", "\"");
                        result = result.Replace("<", "\"");
                        result = result.Replace(">", "\"");
                        result = result.Replace("[", "\"");
                        result = result.Replace("]", "\"");
                        result = result.Replace("\\'", "'");
                        return result;
                    }
                }
                return null;
            }
        }

        /// <summary>
        ///     A value indicating whether the anwendung sould be adjusted to the application configuration.
        /// </summary>
        public static bool WantAdjustConfig
        {
            get
            {
                foreach (var arg in Environment.GetCommandLineArgs())
                {
                    // Inside the character class \b means backspace, so the group takes everything
                    // after '=' and backs off to the last word boundary: "/config = false" yields
                    // "false". The match is unanchored and ignores case.
                    var match = Regex.Match(arg, @"/config\s*=\s*([^\b]+)\b", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        return convertToBoolean(match.Groups[1].Value);
                    }
                }
                // Without a /config argument the default is true; the first matching argument
                // decides.
                return true;
            }
        }

        /// <summary>
        ///     A value indicating whether the .Net security polcicy should be adjusted.
        /// </summary>
        public static bool WantAdjustCasPol
        {
            get
            {
                foreach (var arg in Environment.GetCommandLineArgs())
                {
                    var match = Regex.Match(arg, @"/caspol\s*=\s*([^\b]+)\b", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        return convertToBoolean(match.Groups[1].Value);
                    }
                }
                return true;
            }
        }

        /// <summary>
        ///     A value indicating whether the start shortcuts should be created.
        /// </summary>
        public static bool WantCreateShortcuts
        {
            get
            {
                foreach (var arg in Environment.GetCommandLineArgs())
                {
                    var match = Regex.Match(arg, @"/shortcuts\s*=\s*([^\b]+)\b", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        return convertToBoolean(match.Groups[1].Value);
                    }
                }
                return true;
            }
        }

        /// <summary>
        ///     A value indicating whether the start shortcuts should be uninstalled.
        /// </summary>
        public static bool WantRemoveShortcuts
        {
            get
            {
                var result = Environment
                    .GetCommandLineArgs()
                    .Select(arg => Regex.Match(arg, @"/uninstallshortcuts\s*=\s*([^\b]+)\b", RegexOptions.IgnoreCase))
                    .Where(match => match.Success)
                    .Select(match => convertToBoolean(match.Groups[1].Value))
                    .FirstOrDefault();
                // Unlike the other switches this defaults to false, because FirstOrDefault over
                // bools gives false when no argument matches.
                return result;
            }
        }

        private static bool convertToBoolean(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;

            // After trimming and lowercasing, only true, ja, wahr, yes, 1 and -1 count as true;
            // anything else, such as no or 0, gives false.
            s = s.Trim().ToLowerInvariant();
            if (s == "true" || s == "ja" || s == "wahr" || s == "yes" || s == "1" || s == "-1")
                return true;
            return false;
        }
    }
}
