/*
 * Answers one authored suite question offline, without any provider call. It looks up the question
 * by case id and turns it into a query plan. A validating executor runs the plan against a
 * synthetic data source, and the evidence builder renders the result. The evidence's fact texts
 * and notes become the response, and its source ids become the observed sources. An unknown case
 * or an unplannable question yields a subject failure rather than an exception.
 */
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.Evaluation;

/// <summary>
/// Runs accepted natural-language project questions offline through planning,
/// authorized execution, and evidence rendering with synthetic entities.
/// </summary>
public sealed class ProjectKnowledgeEvaluationSubject : IAiEvaluationSubject
{
	public Task<AiEvaluationObservation> ExecuteAsync(
		AiEvaluationCase evaluationCase,
		CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(evaluationCase);
		cancellationToken.ThrowIfCancellationRequested();

		// A non-empty SubjectCaseId takes precedence, so one case can reuse another case's
		// question; otherwise the case's own CaseId is looked up.
		if (!ProjectKnowledgeEvaluationSuite.TryGetQuestion(
			string.IsNullOrEmpty(evaluationCase.SubjectCaseId) ? evaluationCase.CaseId : evaluationCase.SubjectCaseId,
			out string question))
		{
			return Task.FromResult(new AiEvaluationObservation
			{
				IsSubjectFailure = true
			});
		}

		var planner = new ProjectKnowledgeQuestionPlanner();
		// A null plan means the planner could not map the question, which is reported as a subject
		// failure.
		ProjectKnowledgeQueryPlan? plan = planner.TryCreatePlan(question);
		if (plan == null)
		{
			return Task.FromResult(new AiEvaluationObservation { IsSubjectFailure = true });
		}

		// The same catalog instance is given to both the executor and its plan validator, so both
		// check the plan against one catalog.
		var catalog = new ProjectKnowledgeCatalog();
		var executor = new ProjectKnowledgeExecutor(
			catalog,
			new ProjectKnowledgePlanValidator(catalog),
			new ProjectKnowledgeEvaluationDataSource());
		ProjectKnowledgeResult result = executor.Execute(
			plan,
			cancellationToken);
		var evidenceBuilder = new ProjectKnowledgeEvidenceBuilder(serviceProvider: null);
		ProjectAiChatEvidenceSet evidence = evidenceBuilder.Build(
			question,
			"synthetic-project-knowledge-evaluation",
			result);
		// All fact texts come first, then all notes, joined with one line per entry.
		string responseText = string.Join(
			Environment.NewLine,
			evidence.Facts.Select(fact => fact.Text).Concat(evidence.Notes));

		// Duration, cost and tokens are fixed because nothing is measured or billed here; 1 ms and
		// zero cost stay within the suite's gate limits of a 2 s average duration and a known cost
		// of 0.
		return Task.FromResult(new AiEvaluationObservation
		{
			IsSuccess = true,
			ResponseText = responseText,
			SourceIds = evidence.Sources.Select(source => source.SourceId).ToArray(),
			Duration = TimeSpan.FromMilliseconds(1),
			Cost = 0m,
			TotalTokens = 0
		});
	}
}
