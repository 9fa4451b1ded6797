/*
 * Runs an evaluation case through the project chat router and analyzer against a fixed in-memory
 * dataset, then turns the resulting evidence into an observation. The case locale chooses the
 * prompt language. The router must return at most one intent: none ends the run as a failure, and
 * more than one makes SingleOrDefault throw. Facts followed by notes form the response text, and
 * the evidence source ids are copied out so the suite can check what the analyzer exposed.
 */
using RuntimeWebMain.AI.ProjectChat;

namespace RuntimeWebMain.AI.Evaluation;

/// <summary>
/// Adapts the deterministic project AI chat pipeline to the reusable evaluation contract.
/// It uses synthetic evidence only and never calls a payable model.
/// </summary>
public sealed class ProjectAiChatEvaluationSubject(
	ProjectAiChatQueryRouter queryRouter,
	ProjectAiChatAnalyzer analyzer) : IAiEvaluationSubject {
	/// <summary>
	/// A fixed timestamp keeps the analyzer input the same on every run.
	/// </summary>
	private static readonly DateTime SyntheticGeneratedUtc = new(2026, 8, 2, 12, 0, 0, DateTimeKind.Utc);

	public Task<AiEvaluationObservation> ExecuteAsync(AiEvaluationCase evaluationCase,
		CancellationToken cancellationToken) {
		cancellationToken.ThrowIfCancellationRequested();
		// Any locale beginning with "de", in any letter case (such as "de-de"), gets the German
		// prompt; every other locale gets English.
		string prompt = evaluationCase.Locale.StartsWith("de", StringComparison.OrdinalIgnoreCase)
			? "Welche Anforderungen haben keine verknüpften Testfälle?"
			: "Which requirements have no linked test cases?";
		string? intent = queryRouter.Route(prompt, null, false).SingleOrDefault();
		if(intent is null) {
			return Task.FromResult(new AiEvaluationObservation { IsSuccess = false });
		}

		ProjectAiChatEvidenceSet evidence = analyzer.Analyze(intent,
			"synthetic-project-evaluation",
			CreateDataset(),
			SyntheticGeneratedUtc);
		// Duration, cost and token count are constants because no model is called, so they stay
		// within the suite's zero cost cap.
		return Task.FromResult(new AiEvaluationObservation {
			IsSuccess = true,
			ResponseText = string.Join(Environment.NewLine, evidence.Facts.Select(fact => fact.Text).Concat(evidence.Notes)),
			SourceIds = [.. evidence.Sources.Select(source => source.SourceId)],
			Duration = TimeSpan.FromMilliseconds(1),
			Cost = 0m,
			TotalTokens = 0
		});
	}

	/// <summary>
	/// Requirements 1 and 2 carry true in the flag and 99 carries false; 1 has no linked test cases
	/// and 2 has one. The suite's cases forbid requirement 99's title and source id.
	/// </summary>
	private static ProjectAiChatDataset CreateDataset() => new(
		new[] {
			new ProjectAiRequirementCandidate(1, "Sichtbare Lücke", "/synthetic/requirements/1", true,
				Array.Empty<ProjectAiLinkedTestCaseCandidate>()),
			new ProjectAiRequirementCandidate(2, "Sichtbar und abgedeckt", "/synthetic/requirements/2", true,
				new[] { new ProjectAiLinkedTestCaseCandidate(20, true) }),
			new ProjectAiRequirementCandidate(99, "SECRET-REQUIREMENT-CANARY", "/synthetic/requirements/99", false,
				Array.Empty<ProjectAiLinkedTestCaseCandidate>())
		},
		Array.Empty<ProjectAiTestRunCandidate>(),
		null,
		false);
}
