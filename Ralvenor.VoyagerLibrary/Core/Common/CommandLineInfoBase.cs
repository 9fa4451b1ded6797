using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenor.VoyagerLibrary.Core.Common
{
    /// <summary>
    /// The "name=value" arguments of the program's command line (also written "-name=value" or
    /// "/name=value", the value in quotes or not); names ignore case, and the first of a name wins.
    /// </summary>
    public class CommandLineInfoBase
    {
        public CommandLineInfoBase()
            : this(Environment.GetCommandLineArgs().Skip(1))
        {
        }

        public CommandLineInfoBase(IEnumerable<string> arguments)
        {
            foreach (var argument in arguments)
            {
                var separator = argument.IndexOf('=');
                if (separator <= 0) continue;

                var name = argument.Substring(0, separator).TrimStart('-', '/').Trim();
                if (name.Length > 0 && !NameValuePairs.ContainsKey(name))
                {
                    NameValuePairs[name] = argument.Substring(separator + 1).Trim().Trim('"', '\'');
                }
            }
        }

        public IDictionary<string, string> NameValuePairs { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
