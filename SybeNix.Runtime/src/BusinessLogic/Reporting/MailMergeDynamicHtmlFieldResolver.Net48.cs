// net48 compat: the [GeneratedRegex] implementation of MailMergeDynamicHtmlFieldResolver.
#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    public static partial class MailMergeDynamicHtmlFieldResolver
    {
        private static readonly Regex fieldPattern = new(@"^GetElementByID\s*\(\s*'(?<table>[A-Za-z0-9_]+)'\s*,\s*(?<id>\d+)\s*\)\s*\.\s*(?<property>[A-Za-z_][A-Za-z0-9_]*)$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        private static partial Regex FieldPattern() => fieldPattern;
    }
}
#endif
