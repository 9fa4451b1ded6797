using System.Globalization;

namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>
/// Answers one controlled inquiry from already collected, permission-filtered data. Hidden items
/// never become facts or sources; at most ProjectAiChatScenario.MaximumFacts facts are kept.
/// </summary>
public sealed class ProjectAiChatAnalyzer
{
	public ProjectAiChatEvidenceSet Analyze(string intentId, string projectReference, ProjectAiChatDataset dataset, DateTime generatedUtc)
	{
		ArgumentNullException.ThrowIfNull(dataset);
		ProjectAiChatIntent intent = ProjectAiChatIntentCatalog.GetRequired(intentId);
		var matches = new List<(string Text, ProjectAiChatEvidenceSource[] Sources)>();
		var notes = new List<string>(dataset.CollectionNotes ?? []);
		if (intent.Id == ProjectAiChatIntentCatalog.RequirementsWithoutTestCoverage)
		{
			// A requirement linked only to test cases the user cannot see still counts as covered.
			foreach (var requirement in dataset.Requirements.Where(item => item.IsVisible && item.LinkedTestCases.Count == 0).OrderBy(item => item.Id))
				matches.Add(($"Die Anforderung „{requirement.Title}“ hat keinen verknüpften Testfall.",
					[Source(projectReference, "requirement", Id(requirement.Id), requirement.Title, requirement.Url, $"requirement:{Id(requirement.Id)}")]));
			if (matches.Count == 0)
				notes.Add("Alle sichtbaren Anforderungen haben mindestens einen verknüpften Testfall.");
		}
		else
		{
			var runs = dataset.TestRuns.Where(run => run.IsVisible).OrderByDescending(run => run.CompletedUtc).ThenByDescending(run => run.Id).ToArray();
			if (runs.Length == 0)
				notes.Add("Es liegt kein sichtbarer abgeschlossener Testlauf vor.");
			else if (intent.Id == ProjectAiChatIntentCatalog.NewTestCaseFailures)
				AddNewFailures(projectReference, runs, matches, notes);
			else
				AddDefectLinks(projectReference, runs[0], matches);
		}

		var facts = matches.Take(ProjectAiChatScenario.MaximumFacts)
			.Select((match, index) => new ProjectAiChatFact($"F{index + 1}", match.Text, match.Sources.Select(source => source.SourceId).ToArray()))
			.ToArray();
		var sources = matches.Take(ProjectAiChatScenario.MaximumFacts).SelectMany(match => match.Sources)
			.DistinctBy(source => source.SourceId, StringComparer.Ordinal)
			.ToArray();
		return new ProjectAiChatEvidenceSet(intent, projectReference, generatedUtc, facts, sources, notes, matches.Count,
			dataset.IsCollectionTruncated || matches.Count > ProjectAiChatScenario.MaximumFacts);
	}

	/// <summary>
	/// A failure is new when the previous run did not fail the same test case; without a previous
	/// run every failure of the latest run counts and a note says so.
	/// </summary>
	private static void AddNewFailures(string projectReference, ProjectAiTestRunCandidate[] runs, List<(string, ProjectAiChatEvidenceSource[])> matches, List<string> notes)
	{
		var previousFailures = runs.Length > 1
			? runs[1].TestCases.Where(IsFailure).Select(item => item.TestCaseId).ToHashSet()
			: [];
		if (runs.Length == 1)
			notes.Add("Es gibt keinen früheren Testlauf zum Vergleich.");
		foreach (var testCase in runs[0].TestCases.Where(item => item.IsVisible && IsFailure(item) && !previousFailures.Contains(item.TestCaseId)).OrderBy(item => item.TestCaseId))
			matches.Add(($"Der Testfall „{testCase.Title}“ ist im Testlauf „{runs[0].Name}“ neu fehlgeschlagen.",
				[TestCaseSource(projectReference, runs[0], testCase), RunSource(projectReference, runs[0])]));
	}

	private static void AddDefectLinks(string projectReference, ProjectAiTestRunCandidate run, List<(string, ProjectAiChatEvidenceSource[])> matches)
	{
		foreach (var testCase in run.TestCases.Where(item => item.IsVisible && IsFailure(item)).OrderBy(item => item.TestCaseId))
		{
			var defects = testCase.DefectLinks.Where(link => link.IsVisible).ToArray();
			var text = defects.Length == 0
				? $"Der fehlgeschlagene Testfall „{testCase.Title}“ im Testlauf „{run.Name}“ hat keinen Fehlerverweis."
				: $"Der fehlgeschlagene Testfall „{testCase.Title}“ im Testlauf „{run.Name}“ verweist auf: {string.Join(", ", defects.Select(link => string.IsNullOrWhiteSpace(link.State) ? link.DisplayId : $"{link.DisplayId} ({link.State})"))}.";
			matches.Add((text, [TestCaseSource(projectReference, run, testCase),
				.. defects.Select(link => Source(projectReference, "defect", link.Key, link.DisplayId, link.Url, link.ObjectReference))]));
		}
	}

	private static bool IsFailure(ProjectAiTestCaseResultCandidate testCase) =>
		testCase.Outcome is ProjectAiTestOutcome.Failed or ProjectAiTestOutcome.Failure;

	private static ProjectAiChatEvidenceSource RunSource(string projectReference, ProjectAiTestRunCandidate run) =>
		Source(projectReference, "test-run", Id(run.Id), run.Name, run.Url, $"test-run:{Id(run.Id)}");

	private static ProjectAiChatEvidenceSource TestCaseSource(string projectReference, ProjectAiTestRunCandidate run, ProjectAiTestCaseResultCandidate testCase) =>
		Source(projectReference, "test-case", $"{Id(run.Id)}:{Id(testCase.TestCaseId)}", testCase.Title, testCase.Url, $"test-case:{Id(testCase.TestCaseId)}");

	private static ProjectAiChatEvidenceSource Source(string projectReference, string kind, string id, string displayName, string url, string objectReference) =>
		new($"{kind}:{id}", displayName, kind, projectReference, objectReference, url);

	private static string Id(int value) => value.ToString(CultureInfo.InvariantCulture);
}
