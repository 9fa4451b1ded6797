/*
 * Validates a batch of test result observations and builds two views of it: per-series stability
 * trends and groups of failures that share normalized text. Each group's id is the hash of its key
 * serialized as JSON, and members are sorted by completion time, then run, then result.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace RuntimeWebMain.QualityReports;

public static partial class TestStabilityAnalyzer {
    public const int MaximumResults = 20_000;

    public static (IReadOnlyList<TestStabilitySeries> Trends, IReadOnlyList<TestStabilityFailureGroup> Failures) Analyze(
        IReadOnlyList<TestStabilityObservation> observations) {
        // Rejects the whole batch when it is over the cap or has a non-positive result or run id,
        // a negative case id, an unset completion time, an undefined enum value or a repeated
        // result id.
        if (observations.Count > MaximumResults || observations.Any(x => x.ResultId <= 0 || x.TestRunId <= 0 || x.TestCaseId < 0
            || x.CompletedUtc == DateTime.MinValue || !Enum.IsDefined(x.Outcome) || !Enum.IsDefined(x.Origin))
        || observations.Select(x => x.ResultId).Distinct().Count() != observations.Count)
            throw new ArgumentException("Invalid stability observations.", nameof(observations));
        // When case, variant or environment is zero, or a verified origin lacks a source or
        // external case id, the key carries the result id. That row then forms its own series
        // instead of merging with others.
        var series = observations.GroupBy(x => new {
            x.TestCaseId,
            x.VariantId,
            x.EnvironmentId,
            x.Origin,
            x.Source,
            x.ExternalCaseId,
            StableIdentity = x.TestCaseId == 0 || x.VariantId == 0 || x.EnvironmentId == 0
                || x.Origin != TestStabilityOrigin.OtherOrUnverified && (x.Source.Length == 0 || x.ExternalCaseId.Length == 0)
                ? x.ResultId : 0
        }).Select(group => {
            var rows = Ordered(group);
            // Gives one outcome per run, in order of each run's first completion. A run holding
            // more than one result yields None, which counts as a run but not as a conclusive one.
            var outcomes = rows.GroupBy(x => x.TestRunId).Select(x => x.Count() == 1 ? x.Single().Outcome : TestStabilityOutcome.None).ToArray();
            // Only adjacent conclusive pairs count: Success, None, Failure gives zero changes,
            // while Success, Failure, Success gives two.
            var changes = outcomes.Zip(outcomes.Skip(1)).Count(pair => Conclusive(pair.Item1) && Conclusive(pair.Item2) && pair.Item1 != pair.Item2);
            var failures = outcomes.Count(x => x == TestStabilityOutcome.Failure);
            var key = group.Key;
            var first = rows[0];
            // Repeated failures are reported only from two upward. The two flags mark series whose
            // build id or content fingerprint varied.
            return new TestStabilitySeries(Hash(JsonSerializer.Serialize(key)), first.TestCaseId, first.VariantId, first.TestCaseTitle, first.EnvironmentId,
                first.EnvironmentTitle, first.Origin, first.Source, outcomes.Length, outcomes.Count(Conclusive),
                failures, changes, failures > 1 ? failures : 0,
                rows.Select(x => x.BuildId).Distinct(StringComparer.Ordinal).Count() > 1,
                rows.Select(x => x.ContentFingerprint).Distinct(StringComparer.Ordinal).Count() > 1,
                rows);
        }).OrderByDescending(x => x.ResultChanges).ThenByDescending(x => x.FailedRuns).ThenBy(x => x.Id, StringComparer.Ordinal).ToArray();
        // Notes and obtained text are joined with a newline, so a failure with both empty counts
        // as whitespace and is dropped. Any zero or negative scope id isolates the row by result
        // id and turns off triage.
        var groups = observations.Where(x => x.Outcome == TestStabilityOutcome.Failure)
            .Select(x => new { Item = x, Text = Normalize(x.Notes) + "\n" + Normalize(x.Obtained) })
            .Where(x => !string.IsNullOrWhiteSpace(x.Text))
            .GroupBy(x => new {
                x.Item.Origin,
                x.Item.EnvironmentId,
                x.Item.Source,
                x.Item.TestCaseId,
                x.Item.VariantId,
                x.Item.ExternalCaseId,
                x.Text,
                UnknownScope = x.Item.TestCaseId <= 0 || x.Item.VariantId <= 0 || x.Item.EnvironmentId <= 0
                    || x.Item.Origin != TestStabilityOrigin.OtherOrUnverified && (x.Item.Source.Length == 0 || x.Item.ExternalCaseId.Length == 0)
                    ? x.Item.ResultId : 0
            })
            .Select(group => new TestStabilityFailureGroup(Hash(JsonSerializer.Serialize(group.Key)), group.Key.Origin,
                group.Key.EnvironmentId, group.First().Item.EnvironmentTitle, group.Key.Text, group.Select(x => x.Item.TestRunId).Distinct().Count(),
                Ordered(group.Select(x => x.Item))) { IsTriageSupported = group.Key.UnknownScope == 0 })
            .OrderByDescending(x => x.DistinctRuns).ThenBy(x => x.Id, StringComparer.Ordinal).ToArray();
        return (series, groups);
    }
    static bool Conclusive(TestStabilityOutcome value) => value is TestStabilityOutcome.Success or TestStabilityOutcome.Failure;
    static TestStabilityObservation[] Ordered(IEnumerable<TestStabilityObservation> values) => values
        .OrderBy(x => x.CompletedUtc).ThenBy(x => x.TestRunId).ThenBy(x => x.ResultId).ToArray();
    /// <summary>
    /// Replaces the listed tags with spaces before decoding entities, so encoded tags survive as
    /// literal text. Whitespace runs are then collapsed and the result trimmed.
    /// </summary>
    public static string Normalize(string value) => Whitespace().Replace(WebUtility.HtmlDecode(Markup().Replace(value, " ")), " ").Trim();
    /// <summary>
    /// Lowercase hex of the SHA-256 digest of the UTF-8 bytes.
    /// </summary>
    public static string Hash(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
    [GeneratedRegex(@"</?(?:p|div|span|br|strong|em|b|i|u|ul|ol|li|pre|code|blockquote|a|table|thead|tbody|tr|td|th|h[1-6])(?:\s[^<>]*)?/?>", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex Markup();
    [GeneratedRegex(@"\s+", RegexOptions.CultureInvariant)]
    private static partial Regex Whitespace();
}
