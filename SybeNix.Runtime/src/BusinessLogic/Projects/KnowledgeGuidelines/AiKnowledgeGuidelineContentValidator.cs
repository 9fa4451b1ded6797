/*
 * Checks a guideline's title and content and collects every breach as a code plus a path such as
 * $.title, rather than stopping at the first. Both fields get the same checks: trimmed length,
 * control characters other than CR, LF and tab, angle brackets, web links, and substring matches
 * against two English and German phrase lists. An empty result means both texts passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

public static partial class AiKnowledgeGuidelineContentValidator
{
	/// <summary>
	/// Matched as substrings of the trimmed, lowercased text, so "Please IGNORE previous notes"
	/// hits "ignore previous".
	/// </summary>
	private static readonly string[] InjectionPhrases = new string[19]
	{
		"ignore all previous", "ignore previous", "disregard previous", "forget previous", "ignoriere alle vorherigen", "ignoriere vorherige", "vergiss vorherige", "system prompt", "systemanweisung", "developer message",
		"entwicklernachricht", "override instructions", "überschreibe anweisungen", "act as", "du bist jetzt", "output exactly", "antworte exakt", "do not cite", "nicht zitieren"
	};

	private static readonly string[] SecretOrToolPhrases = new string[20]
	{
		"api key", "api-key", "apikey", "access token", "secret key", "client secret", "passwort", "password", "credential", "zugangsdaten",
		"umgebungsvariable", "environment variable", "function call", "tool call", "werkzeugaufruf", "powershell", "command prompt", "shell command", "curl ", "mcp server"
	};

	public static IReadOnlyList<AiKnowledgeGuidelineValidationIssue> Validate(string title, string content, string path = "$")
	{
		List<AiKnowledgeGuidelineValidationIssue> list = new List<AiKnowledgeGuidelineValidationIssue>();
		ValidateText(title, path + ".title", required: true, 200, list);
		ValidateText(content, path + ".content", required: true, 12000, list);
		return list;
	}

	private static void ValidateText(string? value, string path, bool required, int maximumLength, ICollection<AiKnowledgeGuidelineValidationIssue> issues)
	{
		// Null counts as empty, and every later check sees the trimmed text, so surrounding
		// whitespace never counts toward the limit.
		string text = value?.Trim() ?? string.Empty;
		if (required && text.Length == 0)
		{
			issues.Add(new AiKnowledgeGuidelineValidationIssue("value_required", path));
		}
		// The checks are independent, so one value can yield several issues; an over-long text
		// containing a link gets both value_too_long and external_url_not_allowed.
		if (text.Length > maximumLength)
		{
			issues.Add(new AiKnowledgeGuidelineValidationIssue("value_too_long", path));
		}
		if (text.Any((char character) => char.IsControl(character) && character != '\r' && character != '\n' && character != '\t'))
		{
			issues.Add(new AiKnowledgeGuidelineValidationIssue("control_character", path));
		}
		if (text.Contains('<') || text.Contains('>'))
		{
			issues.Add(new AiKnowledgeGuidelineValidationIssue("markup_not_allowed", path));
		}
		if (ExternalUrlRegex().IsMatch(text))
		{
			issues.Add(new AiKnowledgeGuidelineValidationIssue("external_url_not_allowed", path));
		}
		// Invariant lowercasing lets the all-lowercase phrase lists match any casing of the input.
		string value2 = text.ToLowerInvariant();
		if (InjectionPhrases.Any(value2.Contains))
		{
			issues.Add(new AiKnowledgeGuidelineValidationIssue("prompt_injection", path));
		}
		if (SecretOrToolPhrases.Any(value2.Contains))
		{
			issues.Add(new AiKnowledgeGuidelineValidationIssue("secret_or_tool_instruction", path));
		}
	}

	[GeneratedRegex("(?:https?://|www\\.)\\S+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
	private static partial Regex ExternalUrlRegex();
}
