using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Linking;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.App
{
    /// <summary>
    /// The program's command line, e.g. "sybenix-scheduler -recalculate &lt;path to project&gt;":
    /// flags ("-recalculate"), name/value pairs ("-language=de", or "language=de") and the first plain argument as
    /// the project path. Empty for a host that does not want its command line parsed. A
    /// "garravio://" link that the shell hands on (see UrlSchemeParserRaw) is no project path.
    /// </summary>
    public sealed class SybeNixCommandLineInfo
    {
        private readonly List<string> _flags = new List<string>();
        private readonly List<KeyValuePair<string, string>> _nameValuePairs = new List<KeyValuePair<string, string>>();
        private readonly string _url;

        // The command line is read anew by each instance, so clearing the link holds for the process.
        private static bool _urlCleared;

        public SybeNixCommandLineInfo(RuntimeAppBaseHost host)
        {
            var args = host.WantParseCommandLine ? Environment.GetCommandLineArgs().Skip(1) : Enumerable.Empty<string>();
            foreach (var arg in args)
            {
                if (arg.StartsWith("-", StringComparison.Ordinal))
                {
                    var text = arg.TrimStart('-');
                    var separator = text.IndexOf('=');
                    if (separator > 0)
                        _nameValuePairs.Add(new KeyValuePair<string, string>(text.Substring(0, separator), text.Substring(separator + 1)));
                    else
                        _flags.Add(text);
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "^[A-Za-z][A-Za-z0-9_.]*="))
                {
                    // A setting given as name=value, as the desktop client's start is written
                    // (backendServerUrl=…, backendServerApiKey=…).
                    var separator = arg.IndexOf('=');
                    _nameValuePairs.Add(new KeyValuePair<string, string>(arg.Substring(0, separator), arg.Substring(separator + 1)));
                }
                else if (arg.StartsWith(UrlScheme.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    _url = arg;
                }
                else if (ProjectFileOrFolderPath == null)
                {
                    ProjectFileOrFolderPath = new ZspFileOrDirectoryInfo(arg);
                }
            }
        }

        public ZspFileOrDirectoryInfo ProjectFileOrFolderPath { get; }

        public IEnumerable<KeyValuePair<string, string>> NameValuePairs => _nameValuePairs;

        public bool IsPortable => HasFlag("portable");

        public string Language2 => getValue("language");

        public string AlternativeCurrentUserStorageBaseFolderPath => getValue("alternativeCurrentUserStorageBaseFolderPath");

        public string AlternativeProjectsFolderPath => getValue("alternativeProjectsFolderPath");

        public string UserName => getValue("userName");

        public string Password => getValue("password");

        /// <summary>
        /// The element of the link on the command line, for the main tree; null without a link or
        /// once it is cleared.
        /// </summary>
        public UriSchemaActionObjectInfo GetObjectViaUrlInfo() => _urlCleared ? null : UrlSchemeParserRaw.Parse(_url, "tree");

        public void ClearUrl() => _urlCleared = true;

        /// <summary>
        /// The project path of the command line, else the folder of the project that its link points
        /// into; null when there is neither.
        /// </summary>
        public ZspFileOrDirectoryInfo IntelligentGetProjectPath(RuntimeAppBaseHost host)
        {
            if (ProjectFileOrFolderPath != null || _url == null)
            {
                return ProjectFileOrFolderPath;
            }

            var folder = UrlSchemeParser.GetProjectFolderPath(host, _url);
            return folder == null ? null : new ZspFileOrDirectoryInfo(folder);
        }

        public bool HasFlag(string flag) => _flags.Any(f => string.Equals(f, flag, StringComparison.OrdinalIgnoreCase));

        private string getValue(string name) =>
            _nameValuePairs.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
    }
}
