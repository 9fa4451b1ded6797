#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

// net48 has no regex source generator: the pattern of the [GeneratedRegex] declaration, built once.
public static partial class AiKnowledgeGuidelineContentValidator
{
	private static readonly Regex _externalUrlRegex = new("(?:https?://|www\\.)\\S+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

	private static partial Regex ExternalUrlRegex() => _externalUrlRegex;
}
#endif
