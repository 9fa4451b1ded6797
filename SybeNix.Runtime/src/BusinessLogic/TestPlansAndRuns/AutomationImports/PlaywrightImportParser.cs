using System.Text.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

/// <summary>
/// Parses Playwright 1.58 JSON reports conservatively, preserving one logical case per repeated execution.
/// </summary>
public static partial class PlaywrightImportParser
{
  /// <summary>
  /// Maximum number of attempt results stored for one logical automated case.
  /// </summary>
  private const int MaximumAttempts = 32;

  /// <summary>
  /// Maximum number of unique external evidence URLs stored for one attempt.
  /// </summary>
  private const int MaximumEvidenceLinks = 4;

  /// <summary>
  /// Maximum number of characters in one evidence URL.
  /// </summary>
  private const int MaximumLinkLength = 2048;

  /// <summary>
  /// Maximum percent-encoded evidence URL length.
  /// </summary>
  private const int MaximumEncodedLinkLength = 2736;

  /// <summary>
  /// Parses a Playwright JSON report into a Test Case Manager import model.
  /// </summary>
  /// <param name="payload">Complete Playwright JSON report.</param>
  /// <returns>Parsed Test Case Manager import report.</returns>
  /// <exception cref="AutomationImportException">Thrown when the report cannot be interpreted unambiguously.</exception>
  internal static JUnitImportReport Parse(string payload)
  {
    try
    {
      // Duplicate property names are rejected so that no key can silently shadow an earlier value,
      // and the depth cap of 64 bounds recursion on nested input.
      using var document = JsonDocument.Parse(payload, new JsonDocumentOptions
                                                       {
                                                         MaxDepth = 64,
                                                         AllowDuplicateProperties = false
                                                       });
      var root = document.RootElement;
      // Both config and stats must be objects even though stats is never read further, so a
      // payload lacking either is not treated as a Playwright report.
      if (root.ValueKind != JsonValueKind.Object
          || !root.TryGetProperty("config", out var config)
          || config.ValueKind != JsonValueKind.Object
          || !root.TryGetProperty("stats", out var stats)
          || stats.ValueKind != JsonValueKind.Object)
        throw new AutomationImportException("InvalidPlaywrightReport");
      var cases = new List<JUnitImportCase>();
      ReadSuites(Array(root, "suites"), ReadRepeatCounts(config), cases);
      return AutomationImportParser.Report(payload, [.. cases]);
    }
    catch (JsonException exception)
    {
      // JSON syntax, depth and duplicate-key failures all surface as the same import error, with
      // the parser exception kept as the inner cause.
      throw new AutomationImportException("InvalidPlaywrightReport", exception);
    }
  }

  /// <summary>
  /// Reads effective repeat counts for Playwright projects.
  /// </summary>
  /// <param name="config">Playwright run configuration object.</param>
  /// <returns>Repeat count per project identifier.</returns>
  private static Dictionary<string, int> ReadRepeatCounts(JsonElement config)
  {
    var counts = new Dictionary<string, int>(StringComparer.Ordinal);
    // With no projects array every project falls back to one repeat, but a projects property that
    // is present and not an array is rejected by Array.
    if (!config.TryGetProperty("projects", out var projects))
      return counts;
    foreach (var project in Array(config, "projects").EnumerateArray())
    {
      var id = Text(project, "id");
      // Each project needs an integer repeatEach of at least 1, and a second project with the same
      // id is rejected rather than overwritten.
      if (!project.TryGetProperty("repeatEach", out var value)
          || value.ValueKind != JsonValueKind.Number
          || !value.TryGetInt32(out var repeat)
          || repeat is < 1
          || !counts.TryAdd(id, repeat))
        throw new AutomationImportException("InvalidPlaywrightReport");
    }
    return counts;
  }

  /// <summary>
  /// Recursively reads test items from Playwright suites.
  /// </summary>
  /// <param name="suites">Suite array.</param>
  /// <param name="counts">Repeat count per project.</param>
  /// <param name="cases">Output case list.</param>
  private static void ReadSuites(JsonElement suites,
                                 IReadOnlyDictionary<string, int> counts,
                                 List<JUnitImportCase> cases)
  {
    foreach (var suite in suites.EnumerateArray())
    {
      var suiteName = Text(suite, "title");
      var specs = Array(suite, "specs");
      foreach (var spec in specs.EnumerateArray())
      {
        var specId = Text(spec, "id", required: true);
        var specTitle = Text(spec, "title", required: true);
        var tests = Array(spec, "tests");
        // Tests are grouped by project so each group can be checked against that project's
        // repeatEach; a project not listed in config must have exactly one test.
        foreach (var group in tests.EnumerateArray().GroupBy(test => Text(test, "projectId")))
        {
          var expected = counts.GetValueOrDefault(group.Key, 1);
          // A mismatch such as repeatEach 3 with only 2 tests rejects the whole report, because
          // repeat indexes, and therefore stable keys, would otherwise shift.
          if (group.Count() != expected)
            throw new AutomationImportException("InvalidPlaywrightReport");
          var index = 0;
          foreach (var test in group)
          {
            // The check runs before each add, so at most 1000 cases are produced across all nested
            // suites.
            if (cases.Count == 1000)
              throw new AutomationImportException("CaseCount");
            // Repeated runs get a visible position suffix, for example "Login (2/3)" for index 1
            // with repeatEach 3; single runs keep the plain title.
            var name = expected == 1
                         ? specTitle
                         : $"{specTitle} ({index + 1}/{expected})";
            cases.Add(ReadCase(test, specId, group.Key, index++, suiteName, name));
          }
        }
      }
      // Nested suites are read after this suite's specs, so case order is parent specs first, then
      // children depth-first.
      if (suite.TryGetProperty("suites", out _))
        ReadSuites(Array(suite, "suites"), counts, cases);
    }
  }

  /// <summary>
  /// Reads one Playwright logical test item.
  /// </summary>
  /// <param name="test">Playwright test metadata.</param>
  /// <param name="specId">Playwright specification identifier.</param>
  /// <param name="projectId">Playwright project identifier.</param>
  /// <param name="repeatIndex">Zero-based repeat index.</param>
  /// <param name="suite">Playwright suite title.</param>
  /// <param name="name">Playwright specification title.</param>
  /// <returns>Normalized JUnit import case.</returns>
  private static JUnitImportCase ReadCase(JsonElement test,
                                          string specId,
                                          string projectId,
                                          int repeatIndex,
                                          string suite,
                                          string name)
  {
    var projectName = Text(test, "projectName");
    var expected = Text(test, "expectedStatus", required: true);
    var status = Text(test, "status", required: true);
    if (expected is not ("passed" or "failed" or "skipped") ||
        status is not ("expected" or "unexpected" or "flaky" or "skipped"))
      throw new AutomationImportException("InvalidPlaywrightAttempt");

    var results = Array(test, "results");
    // More than 32 results is rejected outright rather than truncated.
    if (results.GetArrayLength() > MaximumAttempts)
      throw new AutomationImportException("InvalidPlaywrightAttempt");

    var attempts = new List<AutomationAttempt>();
    var started = default(DateTime?);
    foreach (var result in results.EnumerateArray())
    {
      // Playwright expands runtime retries into ordered JSON attempts; preserve that history and use the final status.
      var attempt = ReadAttempt(result, attempts.Count);
      attempts.Add(attempt);
      // The start time comes from the attempt with retry 0; ReadAttempt requires retry to equal
      // position, so this is always the first result.
      if (attempt.Retry == 0)
        started = AutomationImportParser.Timestamp(Text(result, "startTime", optional: true));
    }

    var latest = attempts.LastOrDefault()?.Status;
    // A flaky test must have at least one earlier attempt whose status differs from the expected
    // status and is neither skipped nor interrupted; otherwise the flaky label is unsupported.
    if (status == "flaky" && !attempts.Take(attempts.Count - 1).Any(a
                                                                     => a.Status != expected && a.Status is not ("skipped" or "interrupted")))
      throw new AutomationImportException("InvalidPlaywrightAttempt");
    // Only the last attempt's status decides the outcome. A final passed attempt on a test
    // expected to pass is Success, and a final failed attempt on a test expected to fail is
    // recorded as Skipped. Any combination not listed here is rejected.
    var outcome = (status, latest, expected) switch
                  {
                    ("skipped", null, _) => JUnitImportOutcome.Skipped,
                    (_, "skipped" or "interrupted", _) => JUnitImportOutcome.Skipped,
                    ("expected" or "flaky", "passed", "passed") => JUnitImportOutcome.Success,
                    ("unexpected", "failed" or "timedOut", "passed") => JUnitImportOutcome.Failure,
                    ("expected" or "flaky", "failed", "failed") => JUnitImportOutcome.Skipped,
                    ("unexpected", "passed" or "timedOut", "failed") => JUnitImportOutcome.Failure,
                    _ => throw new AutomationImportException("InvalidPlaywrightAttempt")
                  };

    // The key hashes only the format, spec id, project id and repeat index, so renaming a title or
    // suite keeps the same key, while changing repeatEach gives new keys.
    var stableKey = JUnitImportParser.Hash(JsonSerializer.Serialize(new
                                                                    {
                                                                      Format = "Playwright",
                                                                      SpecId = specId,
                                                                      ProjectId = projectId,
                                                                      RepeatIndex = repeatIndex
                                                                    }));
    // The project name is prefixed only when one is given, for example "chromium / Auth".
    var caseClassName = string.IsNullOrEmpty(projectName) ? suite : $"{projectName} / {suite}";
    // The total duration is the sum of all attempts in seconds, and the detail text is always
    // empty for Playwright cases.
    return new JUnitImportCase(stableKey, suite, caseClassName, name, outcome, TimeSpan.FromSeconds(attempts.Sum(a => a.DurationSeconds)), started, "")
           {
             Attempts = attempts,
             StableId = ReadStableId(test)
           };
  }

  /// <summary>
  /// Reads the stable Id from Playwright annotations.
  /// </summary>
  /// <param name="test">Playwright test metadata.</param>
  /// <returns>Normalized stable Id, or <c>null</c>.</returns>
  private static string? ReadStableId(JsonElement test)
  {
    if (!test.TryGetProperty("annotations", out _))
      return null;
    string? stableId = null;
    foreach (var annotation in Array(test, "annotations").EnumerateArray())
    {
      if (annotation.ValueKind == JsonValueKind.Object
          && annotation.TryGetProperty("type", out var type)
          && type.ValueKind == JsonValueKind.String
          && type.ValueEquals("garravio-id"))
      {
        // Exactly one garravio-id annotation with a string description is allowed; a second one is
        // rejected instead of picking either.
        if (stableId != null || !annotation.TryGetProperty("description", out var description) || description.ValueKind != JsonValueKind.String)
          throw new AutomationImportException("InvalidStableId");
        stableId = AutomationImportParser.RequireStableId(description.GetString());
      }
    }
    return stableId;
  }

  /// <summary>
  /// Reads one Playwright attempt.
  /// </summary>
  /// <param name="result">Playwright attempt result.</param>
  /// <param name="index">Zero-based attempt index.</param>
  /// <returns>Normalized attempt.</returns>
  private static AutomationAttempt ReadAttempt(JsonElement result, int index)
  {
    // Playwright's retry index and duration fields are authoritative; artifact paths remain optional metadata.
    if (result.ValueKind != JsonValueKind.Object
        || !result.TryGetProperty("retry", out var retry)
        || retry.ValueKind != JsonValueKind.Number
        || !retry.TryGetInt32(out var retryIndex)
        || retryIndex != index
        || !result.TryGetProperty("duration", out var duration)
        || duration.ValueKind != JsonValueKind.Number
        || !duration.TryGetDouble(out var milliseconds))
      throw new AutomationImportException("InvalidPlaywrightAttempt");
    // A duration of -1 ms is accepted only for skipped or interrupted attempts; it is stored as 0
    // by the Math.Max below.
    var status = Text(result, "status", required: true);
    if (status is not ("passed" or "failed" or "timedOut" or "skipped" or "interrupted")
                 || !double.IsFinite(milliseconds)
                 || milliseconds > int.MaxValue
                 || (milliseconds < 0
                     && (milliseconds != -1
                         || status is not ("skipped" or "interrupted"))))
      throw new AutomationImportException("InvalidPlaywrightAttempt");
    var links = new List<string>();
    var ignored = 0;
    if (result.TryGetProperty("attachments", out var attachments))
      foreach (var attachment in Array(result, "attachments").EnumerateArray())
      {
        // Once four links are kept, the remaining attachments are only counted as ignored, and so
        // are duplicates and unusable links.
        var link = links.Count >= MaximumEvidenceLinks ? null : ReadEvidenceLink(attachment);
        if (link != null && !links.Contains(link, StringComparer.Ordinal))
          links.Add(link);
        else
          ignored++;
      }
    return new AutomationAttempt(retryIndex, status, Math.Max(0, milliseconds) / 1000, links, ignored);
  }

  /// <summary>
  /// Checks whether an evidence link can be stored without exposing local or executable URLs.
  /// </summary>
  /// <param name="link">Candidate link.</param>
  /// <returns><c>true</c> for a bounded public HTTPS URL; otherwise <c>false</c>.</returns>
  public static bool IsEvidenceLink(string? link)
  {
    // Only non-empty HTTPS URLs of at most 2048 characters pass. Fragments, query strings,
    // backslashes, whitespace and control characters are refused before URI parsing.
    if (link is not { Length: > 0 and <= MaximumLinkLength } || !link.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
      return false;
    foreach (var character in link)
      if (char.IsControl(character)
          || char.IsWhiteSpace(character)
          || character is '#' or '?' or '\\')
        return false;
    // The URL must also have a host, carry no user info, and already be in well-formed escaped
    // form.
    return Uri.TryCreate(link, UriKind.Absolute, out var uri)
           && uri.Host.Length > 0
           && uri.UserInfo.Length == 0
           && uri.IsWellFormedOriginalString();
  }

  /// <summary>
  /// Reads the URL of a "text/uri-list" attachment, whose body the report holds base64-encoded.
  /// </summary>
  /// <param name="attachment">Attachment JSON element.</param>
  /// <returns>The link, or <c>null</c> when the attachment carries no usable one.</returns>
  private static string? ReadEvidenceLink(JsonElement attachment)
  {
    if (attachment.ValueKind != JsonValueKind.Object
        || !attachment.TryGetProperty("contentType", out var contentType)
        || contentType.ValueKind != JsonValueKind.String
        || !string.Equals(contentType.GetString(), "text/uri-list", StringComparison.OrdinalIgnoreCase)
        || !attachment.TryGetProperty("body", out var body)
        || body.ValueKind != JsonValueKind.String
        || body.GetString() is not { Length: <= MaximumEncodedLinkLength } encoded)
      return null;
    try
    {
      var link = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(encoded)).Trim();
      return IsEvidenceLink(link) ? link : null;
    }
    catch (FormatException)
    {
      return null;
    }
  }

  /// <summary>
  /// Reads a required array property.
  /// </summary>
  /// <param name="item">Parent JSON element.</param>
  /// <param name="name">Array property name.</param>
  /// <returns>JSON array element.</returns>
  private static JsonElement Array(JsonElement item, string name)
  {
    if (item.ValueKind != JsonValueKind.Object
        || !item.TryGetProperty(name, out var value)
        || value.ValueKind != JsonValueKind.Array)
      throw new AutomationImportException("InvalidPlaywrightReport");
    return value;
  }

  /// <summary>
  /// Reads a bounded Playwright text value.
  /// </summary>
  /// <param name="item">Parent JSON element.</param>
  /// <param name="name">Text property name.</param>
  /// <param name="required">Whether a blank value is rejected.</param>
  /// <param name="optional">Whether a missing property is treated as empty text.</param>
  /// <returns>Bounded text value.</returns>
  private static string Text(JsonElement item, string name, bool required = false, bool optional = false)
  {
    if (item.ValueKind != JsonValueKind.Object)
      throw new AutomationImportException("InvalidPlaywrightReport");
    // With optional set, a missing property yields empty text, but a property that is present must
    // still be a string.
    if (optional && !item.TryGetProperty(name, out _))
      return "";
    // Every text is capped at 1000 characters. Required text must also be non-blank.
    if (!item.TryGetProperty(name, out var value)
        || value.ValueKind != JsonValueKind.String
        || value.GetString() is not { Length: <= 1000 } text
        || (required && string.IsNullOrWhiteSpace(text)))
      throw new AutomationImportException("InvalidPlaywrightReport");
    return text;
  }
}
