/*
 * Builds a draft Playwright test file, in TypeScript or in C# with NUnit, from a test case's
 * title, link, steps and expected result. Render checks its inputs, writes a header, then the
 * framework's preamble, then for each step a sanitized comment and one action line from
 * WriteAction, and finally closes the test. Free text reaches the output only through
 * WriteComments, which runs it through SanitizeText to replace sensitive values with a fixed
 * placeholder. Actions read selectors, pages and input data from environment variables named after
 * the step number, so the draft holds no concrete values.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace RuntimeWebMain.AI.AutomationDraft;

public sealed record AutomationDraftStep(string Text, AutomationDraftIntent Intent);

public sealed record AutomationDraftFile(string FileName, string Content);

public static partial class AutomationDraftRenderer {

  private const string ConfigurationValue = "[TEST_DATA]";
  private const int MaximumTextLength = 32_000;

  /// <summary>
  /// Steps are numbered from 1 in list order, and that number ties each action to its environment
  /// variables. The file name comes from the case id and framework: 42 with TypeScript gives a name
  /// ending in -42.draft.spec.ts.
  /// </summary>
  public static AutomationDraftFile Render(
    int caseId,
    string title,
    string relativeLink,
    AutomationDraftFramework framework,
    IReadOnlyList<AutomationDraftStep> steps,
    string expected,
    DateTimeOffset generatedAt) {
    ArgumentOutOfRangeException.ThrowIfNegativeOrZero(caseId);
    ArgumentNullException.ThrowIfNull(steps);
    if (!Enum.IsDefined(framework))
      throw new ArgumentOutOfRangeException(nameof(framework));
    if (steps.Count is < 1 or > 100)
      throw new ArgumentOutOfRangeException(nameof(steps));
    // The link is echoed into a comment line, so it must be a /project/ path made only of ASCII
    // letters, digits and /-?=&_. A space, a # or any non-ASCII character throws.
    if (!relativeLink.StartsWith("/project/", StringComparison.Ordinal)
      || relativeLink.Any(character => !char.IsAsciiLetterOrDigit(character)
        && !"/-?=&_".Contains(character)))
      throw new ArgumentException(
        "A local project link is required.", nameof(relativeLink));
    string id = caseId.ToString(CultureInfo.InvariantCulture);
    var content = new StringBuilder();
    content.AppendLine("// Draft – not run or verified. Complete the placeholders before enabling the test.");
    content.AppendLine($"// Test case: GARRAVIO-{id}");
    WriteComments(content, "// ", title);
    content.AppendLine($"// Source: {relativeLink}");
    // The date is taken in UTC, so a late-evening time at a negative offset is stamped with the
    // following day.
    content.AppendLine($"// Generated: {generatedAt.ToUniversalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");
    content.AppendLine();
    bool typeScript = framework is AutomationDraftFramework.TypeScript;
    if (typeScript) {
      // Every non-Manual step calls required(), including OpenPage. The helper and the page
      // fixture are emitted only when such a step exists; a draft of only manual steps gets an
      // empty parameter list.
      bool hasSelectorAction = steps.Any(step => step.Intent is not AutomationDraftIntent.Manual);
      string expectImport = steps.Any(step => step.Intent is AutomationDraftIntent.AssertVisible)
        ? "test, expect"
        : "test";
      content.AppendLine($"import {{ {expectImport} }} from '@playwright/test';");
      if (hasSelectorAction) {
        content.AppendLine("\r\nfunction required(name: string): string {\r\n  const value = process.env[name];\r\n  if (!value) throw new Error('Set the environment variable ' + name);\r\n  return value;\r\n}");
      }
      string testFunction = hasSelectorAction ? "{ page }" : string.Empty;
      content.AppendLine($"test.fixme('GARRAVIO-{id}', async ({testFunction}) => {{");
    } else {
      // CASE_ID is replaced after the string is built, so the class name becomes, for example,
      // GarravioAutomationDraft_42.
      content.AppendLine("using System;\r\nusing System.Threading.Tasks;\r\nusing Microsoft.Playwright.NUnit;\r\nusing NUnit.Framework;\r\n\r\npublic class GarravioAutomationDraft_CASE_ID : PageTest\r\n{\r\n    private static string Required(string name) =>\r\n        Environment.GetEnvironmentVariable(name) ??\r\n        throw new InvalidOperationException(\"Set the environment variable \" + name);".Replace(
        "CASE_ID", id, StringComparison.Ordinal));
      content.AppendLine($"    [TestCase(TestName = \"GARRAVIO-{id}\")]");
      content.AppendLine("    [Ignore(\"Draft — resolve the placeholders and review the test before enabling it.\")]");
      content.AppendLine($"    public async Task TestCase_{id}()");
      content.AppendLine("    {");
    }

    string indent = typeScript ? "  " : "        ";
    for (int index = 0; index < steps.Count; index++) {
      int position = index + 1;
      // D3 pads to three digits, so step 7 becomes 007 and step 100 stays 100. The 100-step limit
      // keeps every number at exactly three digits.
      string number = position.ToString(
        "D3", CultureInfo.InvariantCulture);
      WriteComments(content, indent + "// ", steps[index].Text);
      WriteAction(content, indent, number, steps[index].Intent, typeScript);
    }
    if (!string.IsNullOrWhiteSpace(expected)) {
      content.AppendLine(indent + "// Expected result:");
      WriteComments(content, indent + "// ", expected);
    }
    content.AppendLine(indent + "// TODO: Verify the expected result against the application.");
    if (!typeScript)
      content.AppendLine("        await Task.CompletedTask;");
    content.AppendLine(typeScript ? "});" : "    }\n}");
    return new AutomationDraftFile(
      "garravio-" + id + ".draft." + (typeScript ? "spec.ts" : "cs"),
      content.ToString());
  }

  private static void WriteAction(
    StringBuilder content, string indent, string number, AutomationDraftIntent intent, bool typeScript) {
    // The selector is built for every intent but used only by Click, Fill and AssertVisible. Its
    // variable name carries the step number, such as TEST_SELECTOR_003 for the third step.
    string selector = typeScript
      ? "page.locator(required('TEST_SELECTOR_" + number + "'))"
      : "Page.Locator(Required(\"TEST_SELECTOR_" + number + "\"))";
    string line = typeScript ? intent switch {
      AutomationDraftIntent.OpenPage => "await page.goto(required('TEST_PAGE_" + number + "'));",
      AutomationDraftIntent.Click => "await " + selector + ".click();",
      AutomationDraftIntent.Fill => $"await {selector}.fill(required('TEST_DATA_{number}'));",
      AutomationDraftIntent.AssertVisible => "await expect(" + selector + ").toBeVisible();",
      _ => "// TODO: Implement the action and check its effect."
    } : intent switch {
      AutomationDraftIntent.OpenPage => "await Page.GotoAsync(Required(\"TEST_PAGE_" + number + "\"));",
      AutomationDraftIntent.Click => "await " + selector + ".ClickAsync();",
      AutomationDraftIntent.Fill => $"await {selector}.FillAsync(Required(\"TEST_DATA_{number}\"));",
      AutomationDraftIntent.AssertVisible => "await Expect(" + selector + ").ToBeVisibleAsync();",
      _ => "// TODO: Implement the action and check its effect."
    };
    content.AppendLine(indent + line);
    content.AppendLine();
  }

  private static void WriteComments(StringBuilder content, string prefix, string text) {
    // Null or whitespace text sanitizes to empty, and splitting that yields one empty line. The
    // prefix alone is still written, so an empty title leaves a bare "// " line in the header.
    string[] lines = SanitizeText(text).Split('\n');
    foreach (string line in lines)
      content.AppendLine(prefix + line);
  }

  /// <summary>
  /// Returns empty for null or whitespace input. Otherwise it normalizes CR LF, CR, U+0085, U+2028
  /// and U+2029 to LF, turns NUL into a space, trims and masks each line, and then trims the joined
  /// result. Interior blank lines survive, but leading and trailing ones do not.
  /// </summary>
  public static string SanitizeText(string text) {
    if (string.IsNullOrWhiteSpace(text))
      return string.Empty;
    string[] lines = text[..Math.Min(text.Length, MaximumTextLength)]
      .Replace("\r\n", "\n", StringComparison.Ordinal)
      .Replace('\r', '\n')
      .Replace('\u0085', '\n').Replace('\u2028', '\n').Replace('\u2029', '\n')
      .Replace('\0', ' ')
      .Split('\n', StringSplitOptions.TrimEntries);
    for (int index = 0; index < lines.Length; index++) {
      // This runs first so the keyword stays readable while the rest of the line is masked.
      // Because a bare space also counts as a separator, "enter the password in the form" becomes
      // "enter the password [TEST_DATA]".
      string value = SensitiveValue().Replace(
        lines[index], match => match.Groups[1].Value + " " + ConfigurationValue);
      value = UrlOrEmail().Replace(value, ConfigurationValue);
      // This masks text in several quote styles and any standalone run of three or more digits, so
      // "step 12" stays but "123" is masked. A single quote only matches with no word character
      // beside it, so the apostrophe in "don't" is left alone.
      value = QuotedOrNumericValue().Replace(value, ConfigurationValue);
      lines[index] = value.Trim();
    }
    return string.Join('\n', lines).Trim();
  }

  [GeneratedRegex(@"(?i)\b(password|kennwort|passwort|secret|api[ -]?key|access[ -]?token|bearer|test[ -]?data|testdaten)\b(?:[ \t]*[:=][ \t]*|[ \t]+(?:is|ist|with|mit)[ \t]+|[ \t]+)\S[^\n]*", RegexOptions.CultureInvariant)]
  private static partial Regex SensitiveValue();

  [GeneratedRegex(@"(?i)\b(?:[a-z][a-z0-9+.-]*://|www\.)\S+|[\w.%+-]+@[\w.-]+\.[a-z]{2,}", RegexOptions.CultureInvariant | RegexOptions.NonBacktracking)]
  private static partial Regex UrlOrEmail();

  [GeneratedRegex(@"״[^״]*״|„[^“]*“|“[^”]*”|\""[^\""]*\""|(?<!\w)'[^']*'(?!\w)|`[^`]*`|\b\d{3,}\b", RegexOptions.CultureInvariant)]
  private static partial Regex QuotedOrNumericValue();
}
