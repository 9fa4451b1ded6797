/*
 * Converts a JUnit XML string into an import report without running anything. Parse loads the
 * document through AutomationImportParser.Load, and ParseRoot checks the root and namespaces
 * before passing each testcase element to ParseCase. ParseCase rejects ambiguous status or retry
 * markers and reads the case's identity, outcome, duration, timestamp and message, plus an
 * optional stable ID from its properties. AutomationImportParser.Report combines the cases with
 * the original text. Each case is keyed by Hash, a SHA-256 of its suite path, class and name;
 * NUnitImportParser uses the same Hash.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

/// <summary>JUnit XML import parser.</summary>
public static class JUnitImportParser {
  public const int MaxBytes = 2 * 1024 * 1024;
  public const int MaxCases = 1_000;

  /// <summary>Parses a complete JUnit document without executing tests.</summary>
  public static JUnitImportReport Parse(string xml) {
    return ParseRoot(AutomationImportParser.Load(xml), xml);
  }

  internal static JUnitImportReport ParseRoot(XElement root, string xml) {
    // Only an unqualified testsuite or testsuites element is accepted as root.
    if (root.Name.NamespaceName.Length != 0 ||
        root.Name.LocalName is not "testsuite" and not "testsuites") {
      throw new AutomationImportException("XmlRoot", null);
    }
    // Rejecting every namespaced element lets the lookups below match by local name alone.
    if (root.Descendants().Any(e => e.Name.NamespaceName.Length != 0)) {
      throw new AutomationImportException("XmlNamespace", null);
    }
    // Test cases are collected at any depth, and ParseCase then checks where each one sits.
    XElement[] nodes = root.Descendants("testcase").ToArray();
    return AutomationImportParser.Report(xml, nodes.Select(ParseCase).ToArray());
  }

  private static JUnitImportCase ParseCase(XElement node) {
    // The direct parent must be a testsuite and every ancestor a testsuite or testsuites, so a
    // testcase under any other element is rejected.
    if (node.Parent?.Name.LocalName != "testsuite" ||
        node.Ancestors().Any(parent => parent.Name.LocalName is not "testsuite" and not "testsuites")) {
      throw new AutomationImportException("CaseParent", null);
    }
    // These attributes may be absent, but if present they must say "run" and "completed".
    if (node.Attribute("status")is { Value: not "run" } ||
        node.Attribute("result")is { Value: not "completed" }) {
      throw new AutomationImportException("ConflictingStatus", null);
    }
    // Flaky, rerun, retry and similar markers make the outcome ambiguous, so the case is rejected
    // rather than guessed.
    if (node.Elements().Any(e => e.Name.LocalName is "flakyFailure" or "rerunFailure" or "flakyError" or
          "rerunError" or "incomplete" or "warning" or "risky") || node.Attributes().Any(a => a.Name.LocalName is
          "retry" or "retries" or "retry-count")) {
      throw new AutomationImportException("ConflictingStatus", null);
    }
    string name = Text(node, "name", true);
    string className = Text(node, "classname", false);
    // Ancestors yields the nearest suite first, so Reverse puts the outermost first: outer "All"
    // and inner "Api" give "All / Api".
    string[] suites = node.Ancestors("testsuite").Reverse().Select(s => Text(s, "name", false)).ToArray();
    XElement[] outcomes = node.Elements().Where(e => e.Name.LocalName is "failure" or "error" or
      "skipped").ToArray();
    // A case may carry at most one failure, error or skipped child.
    if (outcomes.Length > 1) {
      throw new AutomationImportException("ConflictingStatus", null);
    }
    // Both failure and error map to Failure.
    JUnitImportOutcome outcome = outcomes.Length == 0 ? JUnitImportOutcome.Success :
      outcomes[0].Name.LocalName == "skipped" ? JUnitImportOutcome.Skipped : JUnitImportOutcome.Failure;
    TimeSpan? elapsed = null;
    if (node.Attribute("time")is { } timeValue) {
      // Invariant parsing with exponents allowed, so "1.5" is 1.5 s and "1e3" is 1000 s; negative,
      // non-numeric or larger-than-int.MaxValue values fail the import.
      if (!decimal.TryParse(timeValue.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal seconds) ||
          seconds < 0m || seconds > int.MaxValue) {
        throw new AutomationImportException("InvalidDuration", null);
      }
      elapsed = TimeSpan.FromSeconds((double)seconds);
    }
    DateTime? timestamp = null;
    string timestampText = (string)node.Attribute("timestamp");
    // Unlike time, a bad timestamp is ignored rather than rejected; the pattern requires Z or a
    // ±hh:mm offset, and the value is stored in UTC.
    if (!string.IsNullOrWhiteSpace(timestampText) &&
        Regex.IsMatch(timestampText, @"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}(?:\.\d{1,7})?(?:Z|[+-]\d{2}:\d{2})$") &&
        DateTimeOffset.TryParse(timestampText, CultureInfo.InvariantCulture, DateTimeStyles.None,
          out DateTimeOffset parsedTimestamp)) {
      timestamp = parsedTimestamp.UtcDateTime;
    }
    // Attribute text, a newline, then the element's text; a missing message attribute contributes
    // nothing.
    string message = outcomes.Length == 0 ? "" :
      (string)outcomes[0].Attribute("message") + "\n" + outcomes[0].Value;
    // Truncated to 16,000 characters before the final Trim.
    if (message.Length > 16000) {
      message = message[..16000];
    }
    string stableId = ReadStableId(node);
    // Only the suite path, class name and name feed the identity hash, so reruns with other
    // outcomes or timings produce the same hash.
    return new JUnitImportCase(Hash(JsonConvert.SerializeObject(
      new { Suites = suites, ClassName = className, Name = name })), string.Join(" / ", suites), className, name,
      outcome, elapsed, timestamp, message.Trim()) { StableId = stableId };
  }

  private static string ReadStableId(XElement node) {
    // Only direct properties/property children count. Take(2) is enough to detect a duplicate
    // garravio-id.
    XElement[] properties = node.Elements("properties").Elements("property")
      .Where(property => (string)property.Attribute("name") == "garravio-id").Take(2).ToArray();
    // More than one matching property is an error; a single one must pass RequireStableId.
    if (properties.Length > 1) {
      throw new AutomationImportException("InvalidStableId", null);
    }
    return properties.Length == 0
      ? null
      : AutomationImportParser.RequireStableId((string)properties[0].Attribute("value"));
  }

  private static string Text(XElement node, string attribute, bool required) {
    // A missing attribute reads as empty, and surrounding whitespace is dropped before the checks.
    string value = ((string)node.Attribute(attribute) ?? "").Trim();
    if (required && value.Length == 0 || value.Length > MaxCases) {
      throw new AutomationImportException("InvalidCaseIdentity", null);
    }
    return value;
  }

  public static string Hash(string value) {
    // Lowercase hex of the SHA-256 digest of the UTF-8 bytes, always 64 characters.
    return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
  }
}
