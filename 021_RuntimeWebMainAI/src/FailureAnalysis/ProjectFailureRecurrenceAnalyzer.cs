using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace RuntimeWebMain.AI.FailureAnalysis;

/// <summary>
/// Groups failures across runs: results with the same complete defect-reference set, else the same
/// normalized evidence, form one recurrence; a result with neither stands alone. A recurrence is
/// recurring once it spans at least two runs. No root cause is confirmed from result data alone.
/// </summary>
public sealed class ProjectFailureRecurrenceAnalyzer
{
	public IReadOnlyList<ProjectFailureRecurrence> Analyze(
		IReadOnlyList<ProjectFailureRecurrenceObservation> observations,
		CancellationToken cancellationToken = default)
	{
		ArgumentNullException.ThrowIfNull(observations);
		if (observations.Count > ProjectFailureClusterAnalyzer.MaximumObservations)
		{
			throw new ArgumentException($"Es dürfen höchstens {ProjectFailureClusterAnalyzer.MaximumObservations} Fehlerbeobachtungen ausgewertet werden.", nameof(observations));
		}
		return observations
			.Select(observation =>
			{
				cancellationToken.ThrowIfCancellationRequested();
				var defects = observation.DefectReferences
					.Select(value => value?.Trim() ?? string.Empty)
					.Where(value => value.Length > 0)
					.Distinct(StringComparer.OrdinalIgnoreCase)
					.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
					.ToArray();
				var (evidence, signature) = ProjectFailureClusterAnalyzer.ReadEvidence(observation.ResultNotes, observation.ResultsObtained);
				var basis = defects.Length > 0 ? ProjectFailureRecurrenceBasis.ExactDefectReferenceSet
					: signature.Length > 0 ? ProjectFailureRecurrenceBasis.ExactNormalizedEvidence
					: ProjectFailureRecurrenceBasis.IndividualResult;
				var key = basis switch
				{
					ProjectFailureRecurrenceBasis.ExactDefectReferenceSet => "defect|" + string.Join('|', defects.Select(value => value.ToLowerInvariant())),
					ProjectFailureRecurrenceBasis.ExactNormalizedEvidence => "signature|" + signature,
					_ => "individual|" + observation.ResultId.ToString(CultureInfo.InvariantCulture)
				};
				return (Observation: observation, Defects: defects, Evidence: evidence, Key: key, Basis: basis);
			})
			.GroupBy(item => item.Key)
			.Select(group =>
			{
				var items = group.OrderBy(item => item.Observation.TestRunCompletedUtc).ThenBy(item => item.Observation.ResultId).ToArray();
				var observed = items.Select(item => item.Observation).ToArray();
				int runs = observed.Select(item => item.TestRunId).Distinct().Count();
				var members = items.Select(item => new ProjectFailureRecurrenceMember(
					item.Observation.ResultId, item.Observation.TestRunId, item.Observation.TestRunTitle, item.Observation.TestRunCompletedUtc,
					item.Observation.TestEnvironmentId, item.Observation.TestEnvironmentTitle, item.Observation.TestCaseId,
					item.Observation.TestCaseTitle, item.Observation.Tester, Limit(item.Evidence), item.Defects,
					Distinct(item.Observation.ChangeReferences))).ToArray();
				return new ProjectFailureRecurrence(
					"recurrence-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(group.Key)))[..16].ToLowerInvariant(),
					items[0].Basis,
					runs >= 5 ? ProjectFailureRecurrenceStrength.High : runs >= 3 ? ProjectFailureRecurrenceStrength.Medium : ProjectFailureRecurrenceStrength.Low,
					ProjectFailureRootCauseStatus.Unconfirmed,
					items[0].Basis != ProjectFailureRecurrenceBasis.IndividualResult && runs >= 2,
					observed[0].TestRunCompletedUtc,
					observed[^1].TestRunCompletedUtc,
					observed.Length,
					runs,
					observed.Select(item => item.TestCaseId).Distinct().Count(),
					observed.Select(item => item.TestEnvironmentId).Distinct().Count(),
					Limit(items[0].Evidence),
					items[0].Basis == ProjectFailureRecurrenceBasis.ExactDefectReferenceSet ? items[0].Defects : [],
					Distinct(observed.Select(item => item.TestRunTitle)),
					Distinct(observed.Select(item => item.TestEnvironmentTitle)),
					Distinct(observed.SelectMany(item => item.ChangeReferences)),
					members);
			})
			.OrderByDescending(recurrence => recurrence.IsRecurring)
			.ThenByDescending(recurrence => recurrence.LastOccurrenceUtc)
			.ThenBy(recurrence => recurrence.RecurrenceId, StringComparer.Ordinal)
			.ToArray();
	}

	private static string[] Distinct(IEnumerable<string> values) => values
		.Where(value => !string.IsNullOrWhiteSpace(value))
		.Distinct(StringComparer.OrdinalIgnoreCase)
		.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
		.ToArray();

	private static string Limit(string value) => value.Length <= ProjectFailureClusterAnalyzer.MaximumEvidenceSummaryLength
		? value
		: string.Concat(value.AsSpan(0, ProjectFailureClusterAnalyzer.MaximumEvidenceSummaryLength - 1), "…");
}

public sealed partial class ProjectFailureClusterAnalyzer
{
	/// <summary>
	/// The cleaned evidence text and its normalized signature, as the cluster grouping uses them.
	/// </summary>
	internal static (string Evidence, string Signature) ReadEvidence(string resultNotes, string resultsObtained)
	{
		var evidence = CleanEvidence(resultNotes, resultsObtained);
		return (evidence, NormalizeSignature(evidence));
	}
}
