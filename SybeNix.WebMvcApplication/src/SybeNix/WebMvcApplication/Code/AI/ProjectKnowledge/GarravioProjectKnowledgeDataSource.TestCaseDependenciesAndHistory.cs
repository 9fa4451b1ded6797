/*
 * Builds two project-knowledge data sets: dependencies between test cases the current user may
 * view, and per-test-case history profiles derived from results of finished test runs.
 * Dependencies are read from the project's test case manager, filtered by visibility,
 * de-duplicated by dependency ID and turned into items linked to the source case. History takes
 * the items from ReadTestResults, turns finished results into observations, lets
 * ProjectTestCaseHistoryAnalyzer build profiles, and maps each profile's result IDs back to those
 * items to build its sources. Static helpers resolve tester identities, and class-level static
 * data and private records are also declared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RuntimeWebMain.AI.History;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource,
	IProjectKnowledgeRelationDataSource
{
	/// <summary>
	/// A dependency is reported only when both its source case and the case it depends on are
	/// visible to the user.
	/// </summary>
	private ProjectKnowledgeDataSet ReadTestCaseDependencies(CancellationToken cancellationToken)
	{
		var testCaseTreeController = new TestCaseTreeController(_project, _user);
		// Visible cases are keyed by ID, so ToDictionary throws if the flat list yields the same
		// ID twice.
		var visibleCases = _project.TestCaseManager.GetAllTestCasesDeepFlat()
			.Where(testCaseTreeController.CanViewTestCase)
			.ToDictionary(item => item.ID);
		// The same dependency can be returned for more than one source, so grouping by dependency
		// ID keeps only its first occurrence.
		var items = visibleCases.Values
			.SelectMany(source => _project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(source)
				.Select(dependency => new { Source = source, Dependency = dependency }))
			.Where(item => visibleCases.ContainsKey(item.Dependency.DependsOnTestCaseID))
			.GroupBy(item => item.Dependency.ID)
			.Select(group => group.First())
			.Select(item =>
			{
				// Runs once per dependency while ToList materializes the query, so a long list can
				// be cancelled part way through.
				cancellationToken.ThrowIfCancellationRequested();
				// Cannot miss, because the Where above already required the target ID to be a
				// visible case.
				var target = visibleCases[item.Dependency.DependsOnTestCaseID];

				// The display name joins both titles, e.g. "Login → Checkout", and the link points
				// to the source case.
				return Item(
					"test_case_dependency",
					item.Dependency.ID,
					item.Source.TitleIntelligent + " → " + target.TitleIntelligent,
					_links.TestCase(item.Source.ID),
					new Dictionary<string, object>
					{
						["id"] = item.Dependency.ID,
						["sourceTestCaseId"] = item.Source.ID,
						["sourceTitle"] = item.Source.TitleIntelligent ?? string.Empty,
						["sourcePath"] = item.Source.VisualParentPath ?? string.Empty,
						["targetTestCaseId"] = target.ID,
						["targetTitle"] = target.TitleIntelligent ?? string.Empty,
						["targetPath"] = target.VisualParentPath ?? string.Empty,
						["rule"] = (int)item.Dependency.Rule,
						["orderPosition"] = item.Dependency.OrderPosition
					});
			})
			.ToList();

		return DataSet(
			"test_case_dependency",
			ProjectKnowledgeLocalization.LibraryTestCaseDependency,
			items,
			_links.TestLibrary());
	}

	private ProjectKnowledgeDataSet ReadTestCaseHistory(
		CancellationToken cancellationToken)
	{
		var results = ReadTestResults(cancellationToken);
		// Result items are keyed by their "id" attribute so that the result IDs named by each
		// profile can be mapped back to their items further down; duplicate IDs make ToDictionary
		// throw.
		var resultItems = results.Items.ToDictionary(item => Integer(item, "id"));
		// Only results from finished runs with a positive test case ID become observations; a
		// result with testCaseId 0 is skipped.
		var observations = resultItems.Values
			.Where(item => Boolean(item, "testRunIsFinished"))
			.Where(item => Integer(item, "testCaseId") > 0)
			.Select(item =>
			{
				var resultId = Integer(item, "id");
				var testCaseId = Integer(item, "testCaseId");
				var testCaseTitle = Text(item, "testCaseTitle");
				var testRunId = Integer(item, "testRunId");
				var testRunTitle = Text(item, "testRunTitle");
				var completedUtc = Date(item, "testRunCompletedUtc");

				// A finished run without a completion time aborts the whole data set instead of
				// silently dropping the observation.
				if (completedUtc.HasValue == false)
				{
					throw new InvalidOperationException(
						"Ein abgeschlossener Testlauf besitzt keinen Abschlusszeitpunkt.");
				}

				return new ProjectTestCaseHistoryObservation(
					resultId,
					testCaseId,
					testCaseTitle,
					testRunId,
					testRunTitle,
					completedUtc.Value,
					Outcome(item));
			})
			.ToArray();
		var profiles = new ProjectTestCaseHistoryAnalyzer().Analyze(
			observations,
			cancellationToken);
		var items = profiles.Select(profile =>
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Every source result ID must exist in resultItems, and sources[0] below needs at
			// least one of them per profile.
			var sources = profile.SourceResultIds
				.Select(resultId => ProfileSource(resultItems[resultId], profile.TestCaseTitle))
				.ToArray();
			var attributes = new Dictionary<string, object>
			{
				["id"] = profile.TestCaseId,
				["title"] = profile.TestCaseTitle,
				["observedRunCount"] = profile.ObservedRunCount,
				["successfulRunCount"] = profile.SuccessfulRunCount,
				["partiallySuccessfulRunCount"] = profile.PartiallySuccessfulRunCount,
				["failedRunCount"] = profile.FailedRunCount,
				["notTestedRunCount"] = profile.NotTestedRunCount,
				["failureRatePercent"] = profile.FailureRatePercent,
				["dataCompletenessPercent"] = profile.DataCompletenessPercent,
				["conclusiveRunCount"] = profile.ConclusiveRunCount,
				["successFailureTransitionCount"] = profile.SuccessFailureTransitionCount,
				["hasSuccessFailureTransition"] = profile.HasSuccessFailureTransition,
				["hasFailure"] = profile.HasFailure,
				["firstObservedUtc"] = profile.FirstObservedUtc,
				["lastObservedUtc"] = profile.LastObservedUtc,
				["latestTestRunId"] = profile.LatestTestRunId,
				["latestTestRunTitle"] = profile.LatestTestRunTitle,
				["latestOutcome"] = ProjectKnowledgeLocalization.OutcomeModeValue(
					profile.LatestOutcome.ToString()),
				["latestOutcomeCode"] = profile.LatestOutcome.ToString(),
				["contributingSourceCount"] = profile.ContributingSourceCount,
				["sourcesTruncated"] = profile.SourcesTruncated
			};

			// The first source becomes the item's primary source and the rest are passed as
			// additional sources.
			return new ProjectKnowledgeItem(
				attributes,
				sources[0],
				sources.Skip(1).ToArray());
		}).ToArray();
		var notes = new List<string>
		{
			ProjectKnowledgeLocalization.TestCaseHistoryNote
		};

		// A second note is added only when at least one profile reports that its source list was
		// truncated.
		if (profiles.Any(profile => profile.SourcesTruncated))
		{
			notes.Add(ProjectKnowledgeLocalization.TestCaseHistorySourceNote);
		}

		// The data set links to the URL of the test result collection rather than to a single
		// case.
		return DataSet(
			"test_case_history",
			ProjectKnowledgeLocalization.TestCaseHistory,
			items,
			results.CollectionSource.Url,
			notes);
	}

	/// <summary>
	/// Copies the result's source with a with-expression, changing only the display name (e.g.
	/// "Login — Nightly run") and the source kind.
	/// </summary>
	private static ProjectKnowledgeSource ProfileSource(
		ProjectKnowledgeItem resultItem,
		string testCaseTitle)
	{
		return resultItem.Source with
		{
			DisplayName = testCaseTitle + " — " + Text(resultItem, "testRunTitle"),
			SourceKind = ProjectKnowledgeLocalization.TestResult
		};
	}

	/// <summary>
	/// The SAM name prefers the stored value over the user's; the e-mail falls back to that SAM
	/// name when NameIntelli is blank. With no user the ID is 0. Trimmed, non-blank names are
	/// de-duplicated case-insensitively and joined by " | ", so "jdoe" and "JDOE " appear once.
	/// </summary>
	private static TesterIdentity ResolveTesterIdentity(
		User? testingUser,
		string? storedSamName)
	{
		var sam = FirstText(storedSamName, testingUser?.SamName);
		var email = FirstText(testingUser?.NameIntelli, sam);
		var identities = new[] { email, storedSamName, testingUser?.SamName }
			.Where(value => !string.IsNullOrWhiteSpace(value))
			.Select(value => value!.Trim())
			.Distinct(StringComparer.OrdinalIgnoreCase);

		return new TesterIdentity(
			email ?? string.Empty,
			sam ?? string.Empty,
			testingUser?.ID ?? 0,
			string.Join(" | ", identities));
	}

	/// <summary>
	/// Returns the first value that is not null or whitespace, trimmed, or null when every value is
	/// blank.
	/// </summary>
	private static string? FirstText(params string?[] values)
	{
		return values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value))?.Trim();
	}

	private static readonly ProjectKnowledgeSchema KnowledgeSchema =
		new ProjectKnowledgeCatalog().Schema;

	/// <summary>
	/// Holds every value the enum defines, in the order Enum.GetValues returns them.
	/// </summary>
	private static readonly ProjectReleaseRiskCounterfactualAssumption[] CounterfactualAssumptions =
		Enum.GetValues<ProjectReleaseRiskCounterfactualAssumption>();

	private static readonly string[] ProjectSearchEntities =
	[
		"project",
		"requirement_folder",
		"requirement_document",
		"requirement",
		"test_unit",
		"test_case",
		"test_case_variant",
		"test_container",
		"test_plan",
		"test_environment",
		"test_run",
		"planned_test_unit",
		"planned_test_case",
		"planned_test_case_variant",
		"test_result_definition",
		"test_result",
		"test_result_detail",
		"custom_attribute",
		"quick_row",
		"review",
		"dependency",
		"test_case_dependency",
		"defect_link",
		"attachment",
		"change_log",
		"project_user",
		"project_user_group",
		"project_configuration",
		"email_template",
		"project_object_permission"
	];

	/// <summary>
	/// Bundles an attribute-aware object with its entity name, ID, title and URL.
	/// </summary>
	private sealed record AttributeOwner(
		IAttributeAware Object,
		string Entity,
		int Id,
		string Title,
		string Url);

	private sealed partial record ChangeKnowledgeContext(
		ProjectChangeIntelligenceDocument Document,
		Func<string, ProjectKnowledgeDataSet> Unavailable);
}
