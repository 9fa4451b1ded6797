/*
 * Groups failed test results that share a failure category and a normalized description into
 * recurrences. Each recurrence carries counts, distinct references, latest-result details and
 * evidence trimmed to the summary limit. ProjectFailureClusterAnalyzer supplies the shared pieces:
 * Describe derives category, description kind, evidence and signature, and Window finds the UTC
 * week start. AnalyzeDescribed uses the same pieces but also splits groups per week into clusters.
 * A recurrence's window is the week of its newest dated failure. It counts as recurring only when
 * it has failures both before that week and inside it.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace RuntimeWebMain.AI.FailureAnalysis;

/// <summary>
/// Finds recurring described failures: results of the same category and normalized description
/// form one recurrence; its window is the week of its latest failure, and it recurs when it failed
/// before that window too. No root cause is confirmed from result data alone.
/// </summary>
public sealed class ProjectFailureRecurrenceAnalyzer
{
	/// <summary>
	/// Everything runs in one lazy pipeline that is materialized by the final ToArray. Recurring
	/// groups come first, then the newest last execution, then the id as an ordinal tie-break.
	/// </summary>
	public IReadOnlyList<ProjectFailureRecurrence> Analyze(
		IReadOnlyList<ProjectFailureRecurrenceObservation> observations,
		CancellationToken cancellationToken = default)
	{
		ArgumentNullException.ThrowIfNull(observations);
		// The input is capped at the cluster analyzer's observation limit, and a larger input
		// throws ArgumentException before any work is done.
		if (observations.Count > ProjectFailureClusterAnalyzer.MaximumObservations)
		{
			throw new ArgumentException($"Es dürfen höchstens {ProjectFailureClusterAnalyzer.MaximumObservations} Fehlerbeobachtungen ausgewertet werden.", nameof(observations));
		}
		return observations
			.Select(observation =>
			{
				// Cancellation is checked once per observation while the pipeline is enumerated.
				cancellationToken.ThrowIfCancellationRequested();
				var described = ProjectFailureClusterAnalyzer.Describe(observation.FailureCategory, observation.ResultNotes, observation.ExecutedAtUtc);
				return (Observation: observation, Described: described);
			})
			.GroupBy(item => item.Described.Category + "|" + item.Described.Signature, StringComparer.Ordinal)
			.Select(group =>
			{
				// Undated results sort as DateTime.MinValue, so they come first and the last
				// element is the newest dated result. If every result is undated, the window is
				// null.
				var items = group.OrderBy(item => item.Observation.ExecutedAtUtc ?? DateTime.MinValue).ThenBy(item => item.Observation.ResultId).ToArray();
				var observed = items.Select(item => item.Observation).ToArray();
				var latest = observed[^1];
				var window = ProjectFailureClusterAnalyzer.Window(latest.ExecutedAtUtc);
				// A comparison with a null time is false, so undated results count as in the
				// window. Example: results on Monday 1st and Wednesday 10th put the window at
				// Monday 8th. That gives before = 1 and inWindow = 1, so the group is recurring.
				int before = observed.Count(item => window is not null && item.ExecutedAtUtc < window.Value);
				int inWindow = observed.Length - before;
				// Results without a RunId do not count as runs. The strength below uses this
				// count: 5 or more runs is High, 3 or 4 is Medium, and fewer is Low.
				int runs = observed.Where(item => item.RunId is not null).Select(item => item.RunId).Distinct().Count();
				// Defect and change references are deduplicated case-insensitively, with blanks
				// dropped and the values sorted.
				var defects = Distinct(observed.SelectMany(item => item.DefectReferences));
				var changes = Distinct(observed.SelectMany(item => item.ChangeReferences));
				// Every item in a group shares the signature from the group key, so checking the
				// first item is enough. An empty signature marks the group as individual results.
				var basis = items[0].Described.Signature.Length == 0 ? ProjectFailureRecurrenceBasis.IndividualResult : ProjectFailureRecurrenceBasis.ExactNormalizedEvidence;
				var members = items.Select(item => new ProjectFailureRecurrenceMember(
					item.Observation.ResultId, item.Observation.TestRunId, item.Observation.TestRunTitle, item.Observation.TestRunCompletedUtc,
					item.Observation.TestEnvironmentId, item.Observation.TestEnvironmentTitle, item.Observation.TestCaseId,
					item.Observation.TestCaseTitle, item.Observation.Tester, Limit(item.Described.Evidence), item.Observation.DefectReferences,
					Distinct(item.Observation.ChangeReferences))).ToArray();
				// The id is "recurrence-" followed by the first 16 lowercase hex characters (8
				// bytes) of the SHA-256 of "category|signature". It stays stable for the same
				// group across calls.
				return new ProjectFailureRecurrence(
					"recurrence-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(group.Key)))[..16].ToLowerInvariant(),
					basis,
					runs >= 5 ? ProjectFailureRecurrenceStrength.High : runs >= 3 ? ProjectFailureRecurrenceStrength.Medium : ProjectFailureRecurrenceStrength.Low,
					ProjectFailureRootCauseStatus.Unconfirmed,
					before > 0 && inWindow > 0,
					observed[0].TestRunCompletedUtc,
					latest.TestRunCompletedUtc,
					observed.Length,
					runs,
					observed.Select(item => item.TestCaseId).Distinct().Count(),
					observed.Where(item => item.EnvironmentId is not null).Select(item => item.EnvironmentId).Distinct().Count(),
					Limit(items[^1].Described.Evidence),
					defects,
					Distinct(observed.Select(item => item.TestRunTitle)),
					Distinct(observed.Select(item => item.TestEnvironmentTitle)),
					changes,
					members)
				{
					// LocalDataContributionCount counts results with at least one direct
					// attachment or any registry evidence. Attachment extensions are counted
					// case-insensitively.
					FailureCategoryCode = items[0].Described.Category,
					FailureDescriptionKindCode = items[0].Described.DescriptionKind,
					FailureMarkerSignals = string.Join(", ", Distinct(observed.SelectMany(item => item.FailureMarkerSignals.Split(',')).Select(value => value.Trim()))),
					MetricScope = ProjectFailureClusterAnalyzer.DescribedMetricScope,
					WindowKind = ProjectFailureClusterAnalyzer.DescribedWindowKind,
					WindowStartUtc = window,
					WindowEndUtc = window?.AddDays(7),
					FailureOccurrenceCount = observed.Length,
					TotalResultCount = observed.Length,
					FailedRunCount = runs,
					EnvironmentCount = observed.Where(item => item.EnvironmentId is not null).Select(item => item.EnvironmentId).Distinct().Count(),
					LocalDataContributionCount = observed.Count(item => item.AttachmentEvidence.Sum(attachment => attachment.DirectAttachmentCount) > 0 || item.RegistryEvidence.Count > 0),
					TestCaseCount = observed.Where(item => item.TestCaseIdOrNull is not null).Select(item => item.TestCaseIdOrNull).Distinct().Count(),
					// Only failed results are observed, so the executions counted are the failed ones.
					ExecutionCountBefore = before,
					FailuresBefore = before,
					ExecutionCountInWindow = inWindow,
					FailuresInWindow = inWindow,
					FirstExecutedAtUtc = observed[0].ExecutedAtUtc,
					LastExecutedAtUtc = latest.ExecutedAtUtc,
					ChangeDetailsState = changes.Length == 0 ? "unavailable" : "available",
					LatestTestResultId = (int)latest.ResultId,
					LatestRunId = latest.RunId,
					LatestRunName = latest.RunId is null ? null : latest.TestRunTitle,
					LatestTestPlanId = latest.TestPlanId,
					LatestTestCaseId = latest.TestCaseIdOrNull,
					LatestEnvironmentId = latest.EnvironmentId,
					LatestEnvironmentName = latest.EnvironmentId is null ? null : latest.TestEnvironmentTitle,
					DistinctDefectReferenceCount = defects.Length,
					AttachmentCount = observed.Sum(item => item.AttachmentEvidence.Sum(attachment => attachment.DirectAttachmentCount)),
					DistinctAttachmentExtensionCount = observed.SelectMany(item => item.AttachmentEvidence).SelectMany(attachment => attachment.Extensions)
						.Distinct(StringComparer.OrdinalIgnoreCase).Count()
				};
			})
			.OrderByDescending(recurrence => recurrence.IsRecurring)
			.ThenByDescending(recurrence => recurrence.LastExecutedAtUtc ?? DateTime.MinValue)
			.ThenBy(recurrence => recurrence.RecurrenceId, StringComparer.Ordinal)
			.ToArray();
	}

	/// <summary>
	/// Blank values are removed. Duplicates that differ only in case keep the first spelling seen,
	/// and the result is sorted case-insensitively.
	/// </summary>
	private static string[] Distinct(IEnumerable<string> values) => values
		.Where(value => !string.IsNullOrWhiteSpace(value))
		.Distinct(StringComparer.OrdinalIgnoreCase)
		.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
		.ToArray();

	/// <summary>
	/// Longer text keeps its first limit minus one characters and adds an ellipsis, so the result
	/// is exactly the limit. Example: with a limit of 10, a 15-character text becomes 9 characters
	/// plus "…".
	/// </summary>
	private static string Limit(string value) => value.Length <= ProjectFailureClusterAnalyzer.MaximumEvidenceSummaryLength
		? value
		: string.Concat(value.AsSpan(0, ProjectFailureClusterAnalyzer.MaximumEvidenceSummaryLength - 1), "…");
}

public sealed partial class ProjectFailureClusterAnalyzer
{
	/// <summary>Described failures group by the UTC week (Monday to Monday) of their execution.</summary>
	public const string DescribedWindowKind = "utc_week";
	/// <summary>
	/// Both recurrences and clusters are stamped with this scope, since only failed results are
	/// counted.
	/// </summary>
	public const string DescribedMetricScope = "visible_failed_results";

	/// <summary>
	/// A described failure's category (the given one, else known or missing description), the kind
	/// of its description (exact text, or text with variable parts normalized), its cleaned text and
	/// normalized signature.
	/// </summary>
	internal static (string Category, string DescriptionKind, string Evidence, string Signature) Describe(
		string? category, string description, DateTime? executedAtUtc)
	{
		// A null description is treated as empty text.
		var evidence = CleanEvidence(description ?? string.Empty, string.Empty);
		var signature = NormalizeSignature(evidence);
		// A non-blank category given by the caller is trimmed and wins. Otherwise the result is a
		// known description when the signature has content and a missing description when it is
		// empty.
		var code = !string.IsNullOrWhiteSpace(category) ? category.Trim()
			: signature.Length > 0 ? ProjectFailureCategoryCodes.KnownDescription
			: ProjectFailureCategoryCodes.MissingDescription;
		// Exact text means the signature equals the lowercased evidence. Any other difference,
		// such as normalized variable parts, gives normalized text. An empty signature has no
		// kind.
		var kind = signature.Length == 0 ? string.Empty
			: signature == evidence.ToLowerInvariant() ? "exact_text" : "normalized_text";
		return (code, kind, evidence, signature);
	}

	/// <summary>The start (Monday 00:00 UTC) of the week holding the time; null for no time.</summary>
	internal static DateTime? Window(DateTime? executedAtUtc)
	{
		if (executedAtUtc is not { } value)
		{
			return null;
		}
		// ToUniversalTime treats an Unspecified-kind value as local time, so callers need to pass
		// UTC values to get the intended day.
		var day = DateTime.SpecifyKind(value.ToUniversalTime().Date, DateTimeKind.Utc);
		// Shifts back to Monday: Sunday (0) gives (0 + 6) % 7 = 6 days, and Wednesday (3) gives 2
		// days.
		return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
	}

	/// <summary>
	/// Groups described failures by category, normalized description and week window; the
	/// representative is the oldest result of the most frequent text, the latest the newest result.
	/// </summary>
	private static IReadOnlyList<ProjectFailureCluster> AnalyzeDescribed(
		IReadOnlyList<ProjectFailureObservation> observations,
		CancellationToken cancellationToken)
	{
		// Unlike recurrences, clusters are keyed by week too, and they use the run completion time
		// as the execution time.
		return observations
			.Select(observation =>
			{
				cancellationToken.ThrowIfCancellationRequested();
				var executed = observation.TestRunCompletedUtc;
				return (Observation: observation, Described: Describe(observation.FailureCategory, observation.ResultNotes, executed), Window: Window(executed));
			})
			.GroupBy(item => (item.Described.Category, item.Described.Signature, item.Window))
			.Select(group =>
			{
				// Undated results sort first, so the latest is the newest dated result when there
				// is one.
				var items = group.OrderBy(item => item.Observation.TestRunCompletedUtc ?? DateTime.MinValue).ThenBy(item => item.Observation.ResultId).ToArray();
				var latest = items[^1];
				// The representative is taken from the most frequent exact evidence text. Ties go
				// to the text containing the lowest ResultId, and within that text the lowest
				// ResultId is chosen.
				var representative = items
					.GroupBy(item => item.Described.Evidence, StringComparer.Ordinal)
					.OrderByDescending(texts => texts.Count())
					.ThenBy(texts => texts.Min(item => item.Observation.ResultId))
					.First()
					.OrderBy(item => item.Observation.ResultId)
					.First();
				// An undated window contributes "undated" to the key, and a dated one contributes
				// its round-trip ISO form. The key is then hashed into the cluster id.
				var key = string.Join("|", group.Key.Category, group.Key.Signature, group.Key.Window?.ToString("O", CultureInfo.InvariantCulture) ?? "undated");
				var keyHash = Hash(key);
				// The representative is listed first, followed by the other members by ascending
				// ResultId.
				var members = items
					.OrderBy(item => item.Observation.ResultId == representative.Observation.ResultId ? 0 : 1)
					.ThenBy(item => item.Observation.ResultId)
					.Select(item => new ProjectFailureClusterMember(
						item.Observation.ResultId,
						item.Observation.TestCaseId,
						CleanText(item.Observation.TestCaseTitle),
						CleanText(item.Observation.Tester),
						Limit(item.Described.Evidence, MaximumEvidenceSummaryLength),
						item.Observation.DefectReferences,
						item.Observation.DirectAttachmentCount,
						item.Observation.AttachmentExtensions))
					.ToArray();
				// The same defect reference in different casing counts once.
				var defects = items.SelectMany(item => item.Observation.DefectReferences)
					.Distinct(StringComparer.OrdinalIgnoreCase)
					.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
					.ToArray();
				// More than one member marks a cluster as matching normalized evidence.
				// DistinctRunCount ignores run ids of zero or below.
				return new ProjectFailureCluster(
					"failure-" + keyHash,
					latest.Observation.TestRunId,
					CleanText(latest.Observation.TestRunTitle),
					latest.Observation.TestRunCompletedUtc ?? DateTime.MinValue,
					group.Key.Signature.Length > 0 ? ProjectFailureClusterBasis.MatchingEvidenceSignature : ProjectFailureClusterBasis.IndividualFailure,
					members.Length <= 1 ? ProjectFailureGroupingStrength.AnalyzedSingleFailure : ProjectFailureGroupingStrength.MatchingNormalizedEvidence,
					members.Length,
					members.Select(member => member.TestCaseId).Distinct().Count(),
					Limit(representative.Described.Evidence, MaximumEvidenceSummaryLength),
					defects,
					members)
				{
					FailureCategoryCode = group.Key.Category,
					FailureDescriptionKindCode = representative.Described.DescriptionKind,
					FailureMarkerSignals = string.Join(", ", items
						.SelectMany(item => item.Observation.FailureMarkerSignals.Split(','))
						.Select(value => value.Trim())
						.Where(value => value.Length > 0)
						.Distinct(StringComparer.OrdinalIgnoreCase)
						.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)),
					MetricScope = DescribedMetricScope,
					WindowKind = DescribedWindowKind,
					WindowStartUtc = group.Key.Window,
					WindowEndUtc = group.Key.Window?.AddDays(7),
					DistinctRunCount = items.Where(item => item.Observation.TestRunId > 0).Select(item => item.Observation.TestRunId).Distinct().Count(),
					DescriptionVariantCount = items.Select(item => item.Described.Evidence).Distinct(StringComparer.Ordinal).Count(),
					RepresentativeDescriptionHash = Hash(representative.Described.Evidence),
					SegmentSignature = Limit(group.Key.Signature, MaximumEvidenceSummaryLength),
					ClusterKeyHash = keyHash,
					LatestTestResultId = (int)latest.Observation.ResultId,
					LatestEnvironmentId = latest.Observation.EnvironmentId,
					LatestEnvironmentName = latest.Observation.EnvironmentName
				};
			})
			.OrderByDescending(cluster => cluster.ExecutedTo)
			.ThenBy(cluster => cluster.ClusterId, StringComparer.Ordinal)
			.ToArray();
	}

	/// <summary>
	/// Keeps 16 hex characters (8 bytes) of SHA-256 over UTF-8 bytes, lowercased, so the same input
	/// always gives the same id.
	/// </summary>
	private static string Hash(string value) =>
		Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)))[..16].ToLowerInvariant();
}
