/*
 * Groups failed test results into clusters of likely-related failures within each test run.
 * Analyze checks the batch size. When every observation carries a failure category, it hands the
 * batch to AnalyzeDescribed. Otherwise it validates IDs and run metadata, then Prepare turns each
 * observation into cleaned defect references, cleaned evidence and a grouping key. Observations
 * that share a run ID and a key become one cluster, which CreateCluster builds with sorted
 * members, merged defect references and a hashed ID. Clusters come back newest run first, then by
 * run ID, size and cluster ID.
 */
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace RuntimeWebMain.AI.FailureAnalysis;

/// <summary>
/// Groups only failures from completed test runs.
/// </summary>
public sealed partial class ProjectFailureClusterAnalyzer
{
	/// <summary>
	/// Checked before any grouping work, so an oversized batch fails at once with
	/// ArgumentException.
	/// </summary>
	public const int MaximumObservations = 20_000;
	public const int MaximumDefectReferences = 50;
	public const int MaximumAttachmentExtensions = 50;
	/// <summary>
	/// Longer evidence is cut by Limit to 239 characters plus an ellipsis, 240 in all.
	/// </summary>
	public const int MaximumEvidenceSummaryLength = 240;

	public IReadOnlyList<ProjectFailureCluster> Analyze(
		IReadOnlyList<ProjectFailureObservation> observations,
		CancellationToken cancellationToken = default)
	{
		ArgumentNullException.ThrowIfNull(observations);
		if (observations.Count > MaximumObservations)
		{
			throw new ArgumentException($"Es dürfen höchstens {MaximumObservations} Fehlerbeobachtungen ausgewertet werden.", nameof(observations));
		}
		// Described failures (category, description, window) group across runs.
		if (observations.Count > 0 && observations.All(item => item.FailureCategory is not null))
		{
			return AnalyzeDescribed(observations, cancellationToken);
		}
		// Validate throws on the first broken rule, so the whole batch is rejected rather than
		// single bad observations being dropped.
		Validate(observations);
		return observations
			.Select(observation =>
			{
				cancellationToken.ThrowIfCancellationRequested();
				return Prepare(observation, cancellationToken);
			})
			.GroupBy(item => (item.Observation.TestRunId, item.GroupingKey))
			.Select(group => CreateCluster(group.ToArray(), cancellationToken))
			.OrderByDescending(cluster => cluster.TestRunCompletedUtc)
			.ThenByDescending(cluster => cluster.TestRunId)
			.ThenByDescending(cluster => cluster.Members.Count)
			.ThenBy(cluster => cluster.ClusterId, StringComparer.Ordinal)
			.ToArray();
	}

	private static void Validate(IReadOnlyList<ProjectFailureObservation> observations)
	{
		// One grouping pass catches both non-positive and duplicate IDs; for example, IDs 4, 4, 7
		// give a group for 4 with count 2 and fail.
		if (observations.GroupBy(item => item.ResultId).FirstOrDefault(group => group.Key <= 0 || group.Count() > 1) is not null)
		{
			throw new ArgumentException("Ergebnis-IDs müssen positiv und eindeutig sein.", nameof(observations));
		}
		if (observations.Any(item => item.TestRunId <= 0 || item.TestCaseId <= 0))
		{
			throw new ArgumentException("Testlauf- und Testfall-IDs müssen positiv sein.", nameof(observations));
		}
		if (observations.Any(item => !item.TestRunIsFinished || item.TestRunCompletedUtc is null))
		{
			throw new ArgumentException("Fehlercluster dürfen nur abgeschlossene Testläufe enthalten.", nameof(observations));
		}
		// CreateCluster copies the title and completion time from the first item of a group only,
		// so they must agree across one run.
		if (observations.GroupBy(item => item.TestRunId).Any(group =>
			group.Select(item => item.TestRunTitle).Distinct(StringComparer.Ordinal).Count() > 1 ||
			group.Select(item => item.TestRunCompletedUtc).Distinct().Count() > 1))
		{
			throw new ArgumentException("Ein Testlauf muss innerhalb der Auswertung konsistente Metadaten besitzen.", nameof(observations));
		}
		// These caps bound the per-observation work that Prepare and CreateCluster later spend on
		// sorting.
		if (observations.Any(item =>
			item.DirectAttachmentCount < 0 ||
			item.DefectReferences.Count > MaximumDefectReferences ||
			item.AttachmentExtensions.Count > MaximumAttachmentExtensions))
		{
			throw new ArgumentException("Fehlerverweis- oder Attachment-Metadaten überschreiten die sichere Obergrenze.", nameof(observations));
		}
	}

	private static PreparedObservation Prepare(ProjectFailureObservation observation, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// Duplicates that differ only in case are removed, and Distinct keeps the spelling seen
		// first.
		var defects = observation.DefectReferences
			.Select(CleanToken)
			.Where(value => value.Length > 0)
			.Distinct(StringComparer.OrdinalIgnoreCase)
			.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
			.ToArray();
		var evidence = CleanEvidence(observation.ResultNotes, observation.ResultsObtained);
		var signature = NormalizeSignature(evidence);
		// Defect references win over evidence: two results with the same defects but different
		// notes still group together, and a result with neither stays alone.
		var basis = defects.Length > 0
			? ProjectFailureClusterBasis.SharedDefectReferences
			: signature.Length > 0
				? ProjectFailureClusterBasis.MatchingEvidenceSignature
				: ProjectFailureClusterBasis.IndividualFailure;
		// Defect keys are lower-cased and joined in sorted order, so ["BUG-2", "bug-1"] and
		// ["bug-1", "Bug-2"] both give "defect|bug-1|bug-2". Individual keys embed the ResultId
		// that Validate made unique, so such results never merge.
		var key = basis switch
		{
			ProjectFailureClusterBasis.SharedDefectReferences => "defect|" + string.Join('|', defects.Select(value => value.ToLowerInvariant())),
			ProjectFailureClusterBasis.MatchingEvidenceSignature => "signature|" + signature,
			_ => "individual|" + observation.ResultId.ToString(CultureInfo.InvariantCulture)
		};
		return new(observation, defects, evidence, key, basis);
	}

	private static ProjectFailureCluster CreateCluster(
		IReadOnlyList<PreparedObservation> prepared,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// Every item in a group shares the run ID and the key, and the key prefix fixes the basis,
		// so any item can supply these values.
		var first = prepared[0];
		var members = prepared
			.Select(item => new ProjectFailureClusterMember(
				item.Observation.ResultId,
				item.Observation.TestCaseId,
				CleanText(item.Observation.TestCaseTitle),
				CleanText(item.Observation.Tester),
				Limit(item.Evidence, MaximumEvidenceSummaryLength),
				item.DefectReferences,
				item.Observation.DirectAttachmentCount,
				item.Observation.AttachmentExtensions
					.Select(CleanExtension)
					.Where(value => value.Length > 0)
					.Distinct(StringComparer.OrdinalIgnoreCase)
					.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
					.ToArray()))
			.OrderBy(member => member.TestCaseTitle, StringComparer.OrdinalIgnoreCase)
			.ThenBy(member => member.TestCaseId)
			.ThenBy(member => member.ResultId)
			.ToArray();
		// Case variants are merged; each keeps its ordinally smallest spelling, so "Bug-1" and
		// "BUG-1" keep "BUG-1", because 'U' sorts before 'u'.
		var defects = prepared
			.SelectMany(item => item.DefectReferences)
			.GroupBy(value => value, StringComparer.OrdinalIgnoreCase)
			.Select(group => group.OrderBy(value => value, StringComparer.Ordinal).First())
			.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
			.ThenBy(value => value, StringComparer.Ordinal)
			.ToArray();
		// An individual key is unique, so only defect or signature clusters can reach the
		// multi-member branches.
		var strength = members.Length <= 1
			? ProjectFailureGroupingStrength.AnalyzedSingleFailure
			: first.Basis == ProjectFailureClusterBasis.SharedDefectReferences
				? ProjectFailureGroupingStrength.MultipleExactDefectReferences
				: ProjectFailureGroupingStrength.MatchingNormalizedEvidence;
		return new ProjectFailureCluster(
			ClusterId(first.Observation.TestRunId, first.GroupingKey),
			first.Observation.TestRunId,
			CleanText(first.Observation.TestRunTitle),
			first.Observation.TestRunCompletedUtc!.Value.ToUniversalTime(),
			first.Basis,
			strength,
			members.Length,
			members.Select(member => member.TestCaseId).Distinct().Count(),
			Limit(members[0].EvidenceSummary, MaximumEvidenceSummaryLength),
			defects,
			members);
	}

	private static string CleanEvidence(string resultNotes, string resultsObtained)
	{
		// Blank parts are skipped, so notes alone give just the notes, with no stray line break.
		var raw = string.Join(Environment.NewLine, new[] { resultNotes, resultsObtained }.Where(value => !string.IsNullOrWhiteSpace(value)));
		if (raw.Length == 0)
		{
			return string.Empty;
		}
		// Tags become a space rather than nothing so words on either side stay apart; entities are
		// decoded only after tag removal, so an encoded "&lt;b&gt;" survives as text.
		var unmarked = MarkupRegex().Replace(raw, " ");
		var decoded = WebUtility.HtmlDecode(unmarked);
		return WhitespaceRegex().Replace(decoded, " ").Trim();
	}

	private static string NormalizeSignature(string evidence)
	{
		if (evidence.Length == 0)
		{
			return string.Empty;
		}
		// GUIDs and timestamps are replaced first; otherwise the long-hex and number rules would
		// split them, for example turning a GUID's 12-digit last group into <hex> on its own.
		var normalized = GuidRegex().Replace(evidence, "<guid>");
		normalized = TimestampRegex().Replace(normalized, "<timestamp>");
		normalized = LongHexRegex().Replace(normalized, "<hex>");
		normalized = LongNumberRegex().Replace(normalized, "<number>");
		// Lower-casing makes signatures that differ only in letter case group together.
		return WhitespaceRegex().Replace(normalized, " ").Trim().ToLowerInvariant();
	}

	private static string ClusterId(long testRunId, string groupingKey)
	{
		var bytes = Encoding.UTF8.GetBytes(testRunId.ToString(CultureInfo.InvariantCulture) + "|" + groupingKey);
		// The first 16 hex characters keep 64 bits of the SHA-256 hash, so the same run and key
		// always give the same ID.
		return "failure-" + Convert.ToHexString(SHA256.HashData(bytes))[..16].ToLowerInvariant();
	}

	private static string CleanToken(string value) => Limit(WhitespaceRegex().Replace(value?.Trim() ?? string.Empty, " "), 120);
	private static string CleanText(string value) => Limit(WhitespaceRegex().Replace(value?.Trim() ?? string.Empty, " "), 500);
	/// <summary>
	/// An input such as " .PNG" becomes "png", so extensions compare without dots or case.
	/// </summary>
	private static string CleanExtension(string value) => Limit((value ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant(), 20);
	/// <summary>
	/// Keeps length - 1 characters and appends an ellipsis, so the cut result is exactly length
	/// characters long.
	/// </summary>
	private static string Limit(string value, int length) => value.Length <= length ? value : string.Concat(value.AsSpan(0, length - 1), "…");

	[GeneratedRegex("<[^>]+>", RegexOptions.CultureInvariant)]
	private static partial Regex MarkupRegex();

	[GeneratedRegex(@"\s+", RegexOptions.CultureInvariant)]
	private static partial Regex WhitespaceRegex();

	[GeneratedRegex(@"\b[0-9a-f]{8}-[0-9a-f]{4}-[1-5][0-9a-f]{3}-[89ab][0-9a-f]{3}-[0-9a-f]{12}\b", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
	private static partial Regex GuidRegex();

	[GeneratedRegex(@"\b\d{4}-\d{2}-\d{2}(?:[T ]\d{2}:\d{2}(?::\d{2}(?:[.,]\d+)?)?(?:Z|[+-]\d{2}:?\d{2})?)?\b", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
	private static partial Regex TimestampRegex();

	[GeneratedRegex(@"\b(?:0x)?[0-9a-f]{12,}\b", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
	private static partial Regex LongHexRegex();

	[GeneratedRegex(@"\b\d{5,}\b", RegexOptions.CultureInvariant)]
	private static partial Regex LongNumberRegex();

	/// <summary>
	/// Holds the cleaned per-observation data that Prepare produces and that Analyze and
	/// CreateCluster read for grouping and building clusters.
	/// </summary>
	private sealed record PreparedObservation(
		ProjectFailureObservation Observation,
		IReadOnlyList<string> DefectReferences,
		string Evidence,
		string GroupingKey,
		ProjectFailureClusterBasis Basis);
}
