/*
 * Two static helpers build the sources for a test-case review. The materializer filters,
 * de-duplicates and sorts relation values, which are linked requirements and test-case
 * dependencies. It turns at most 40 of them into a single source of JSON lines, capped at 4,000
 * characters, and reports whether anything was cut. The source budget copies a list of sources and
 * measures the whole serialized TestCaseReviewInput. While that payload exceeds 64,000 characters,
 * it shortens the largest non-primary source first and shortens the primary source only once none
 * of the others can shrink. When no source can shrink any further, it drops non-primary sources
 * from the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Threading;
using RuntimeWebMain.AI.TestCaseReview;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Review;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

public static class TestCaseReviewRelationKinds
{
	public const string LinkedRequirement = "linked_requirement";
	public const string DependsOnTestCase = "depends_on_test_case";
	public const string DependedOnByTestCase = "depended_on_by_test_case";

	/// <summary>
	/// The string pattern match is exact and case-sensitive, so "Linked_Requirement" is treated as
	/// unsupported and dropped by Materialize.
	/// </summary>
	public static bool IsSupported(string value) => value
		is LinkedRequirement or DependsOnTestCase or DependedOnByTestCase;
}

public sealed record TestCaseReviewRelationValue(string Kind, int TargetId, string? Title);

public static class GarravioTestCaseReviewRelationMaterializer
{
	public const int MaximumRelations = 40;
	public const int MaximumContentCharacters = 4000;
	private const int MaximumTitleCharacters = 500;
	private static readonly JsonSerializerOptions SerializerOptions = new()
	{ Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static TestCaseReviewSourceMaterialization Materialize(
		string projectReference, int testCaseId,
		IEnumerable<TestCaseReviewRelationValue> values, string outputLanguage,
		CancellationToken cancellationToken = default)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
		ArgumentNullException.ThrowIfNull(values);
		if (testCaseId <= 0) throw new ArgumentOutOfRangeException(nameof(testCaseId));
		// Only lowercase "de" and "en" are accepted. The language chooses the display name and the
		// fallback titles.
		if (outputLanguage is not ("de" or "en"))
			throw new ArgumentException("Die Ausgabesprache muss 'de' oder 'en' sein.", nameof(outputLanguage));
		// Values with a non-positive target or an unsupported kind are discarded. Duplicates of
		// the same kind and target keep the first title seen, so (linked_requirement, 7, "A")
		// followed by (linked_requirement, 7, "B") keeps "A". Ordinal sorting places
		// depended_on_by_test_case before depends_on_test_case before linked_requirement, and
		// orders by target ID within each kind.
		var distinct = values
			.Where(value => value.TargetId > 0 && TestCaseReviewRelationKinds.IsSupported(value.Kind))
			.GroupBy(value => (value.Kind, value.TargetId))
			.Select(group => group.First())
			.OrderBy(value => value.Kind, StringComparer.Ordinal)
			.ThenBy(value => value.TargetId)
			.ToArray();
		// For example, 45 distinct relations keep the first 40 in sorted order and set truncated.
		var truncated = distinct.Length > MaximumRelations;
		var entries = new List<string>();
		foreach (var relation in distinct.Take(MaximumRelations))
		{
			cancellationToken.ThrowIfCancellationRequested();
			var title = GarravioAiReviewTextMaterializer.NormalizePlainText(
				relation.Title, MaximumTitleCharacters);
			// An empty title after normalization is replaced with a generated label, for example
			// "Anforderung 12" for requirement 12 in German. This replacement is not counted as
			// truncation.
			if (string.IsNullOrEmpty(title.Value))
				title = new MaterializedReviewText(
					CreateFallbackTitle(relation, outputLanguage), false);
			truncated |= title.IsTruncated;
			entries.Add(JsonSerializer.Serialize(new
			{
				kind = relation.Kind,
				targetReference = CreateObjectReference(relation),
				titleOrVisibleLabel = title.Value
			}, SerializerOptions));
		}
		// Entries are empty only when nothing passed the filter, and in that case truncated is
		// still false, so the result is no source and false.
		if (entries.Count == 0)
			return new TestCaseReviewSourceMaterialization(
				Array.Empty<TestCaseReviewSource>(), truncated);
		var content = GarravioAiReviewTextMaterializer.LimitNormalizedText(
			string.Join('\n', entries), MaximumContentCharacters);
		truncated |= content.IsTruncated;
		// Both IDs derive from the test case. For example, test case 5 yields the source ID
		// "test-case:5:relations" and the object reference "test-case:5".
		return new TestCaseReviewSourceMaterialization([new TestCaseReviewSource
		{
			SourceId = $"test-case:{testCaseId}:relations",
			DisplayName = outputLanguage == "en"
				? "Requirements and dependencies"
				: "Anforderungen und Abhängigkeiten",
			SourceKind = "test_case_relations",
			ProjectReference = projectReference,
			ObjectReference = $"test-case:{testCaseId}",
			Content = content.Value,
			IsTruncated = truncated,
			Sensitivity = AiSensitivity.Protected
		}], truncated);
	}

	private static string CreateObjectReference(TestCaseReviewRelationValue relation) =>
		relation.Kind == TestCaseReviewRelationKinds.LinkedRequirement
		? $"requirement:{relation.TargetId}"
		: $"test-case:{relation.TargetId}";

	private static string CreateFallbackTitle(
		TestCaseReviewRelationValue relation, string outputLanguage) =>
		relation.Kind == TestCaseReviewRelationKinds.LinkedRequirement
		? (outputLanguage == "en"
			? $"Requirement {relation.TargetId}"
			: $"Anforderung {relation.TargetId}")
		: (outputLanguage == "en"
			? $"Test case {relation.TargetId}"
			: $"Testfall {relation.TargetId}");
}

public sealed record TestCaseReviewBudgetedSources(
	IReadOnlyList<TestCaseReviewSource> Sources, bool IsContextTruncated);

public static class GarravioTestCaseReviewSourceBudget
{
	private const string ProvisionalObjectVersion =
		"0000000000000000000000000000000000000000000000000000000000000000";

	/// <summary>
	/// Every source is copied first, so the caller's objects are never modified. Each loop pass
	/// re-measures the full payload with the current truncation flag, because shortened or removed
	/// content changes the serialized length.
	/// </summary>
	public static TestCaseReviewBudgetedSources Apply(
		string projectReference, string testCaseReference, string title,
		string primarySourceId, string outputLanguage, string? focus,
		bool isContextTruncated, IReadOnlyList<TestCaseReviewSource> sources)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(primarySourceId);
		ArgumentNullException.ThrowIfNull(sources);
		var budgeted = sources.Select(Copy).ToList();
		var truncated = isContextTruncated;
		while (Measure(
			projectReference, testCaseReference, title, primarySourceId,
			outputLanguage, focus, truncated, budgeted) > 64_000)
		{
			var reducibleIndex = FindLargestReducibleSource(budgeted, primarySourceId);
			if (reducibleIndex >= 0)
			{
				var source = budgeted[reducibleIndex];
				// The excess is measured with the flag already set to true, because the result
				// will be marked truncated. For example, a payload of 64,300 gives an excess of
				// 300, so a 10,000-character source is cut to 9,700 characters. At least one
				// character is always removed, and at least one is always kept.
				var excess = Measure(
					projectReference, testCaseReference, title, primarySourceId,
					outputLanguage, focus, true, budgeted) - 64_000;
				var nextLength = Math.Max(1, source.Content.Length - Math.Max(1, excess));
				var reduced = GarravioAiReviewTextMaterializer.LimitNormalizedText(
					source.Content, nextLength);
				budgeted[reducibleIndex] = Copy(source, reduced.Value, true);
				truncated = true;
				continue;
			}

			// Removal is reached only when no source has more than one character. It drops the
			// last non-primary source, and it throws once only the primary source is left.
			var removableIndex = budgeted.FindLastIndex(source => !string.Equals(
				source.SourceId, primarySourceId, StringComparison.Ordinal));
			if (removableIndex < 0)
				throw new InvalidOperationException(
					"Der Testfall-Reviewkontext kann nicht sicher begrenzt werden.");
			budgeted.RemoveAt(removableIndex);
			truncated = true;
		}

		return new TestCaseReviewBudgetedSources(budgeted, truncated);
	}

	/// <summary>
	/// Only sources longer than one character qualify. Non-primary sources sort first because false
	/// orders before true, then the longest wins, and a tie goes to the later index. The result is
	/// -1 when no source qualifies.
	/// </summary>
	private static int FindLargestReducibleSource(
		IReadOnlyList<TestCaseReviewSource> sources, string primarySourceId) =>
		sources.Select((source, index) => new { Source = source, Index = index })
			.Where(item => item.Source.Content.Length > 1)
			.OrderBy(item => string.Equals(item.Source.SourceId, primarySourceId, StringComparison.Ordinal))
			.ThenByDescending(item => item.Source.Content.Length)
			.ThenByDescending(item => item.Index)
			.Select(item => item.Index)
			.FirstOrDefault(-1);

	/// <summary>
	/// The size is the length of the full serialized input, including the title, focus and flag,
	/// with the object version held at a fixed constant.
	/// </summary>
	private static int Measure(
		string projectReference, string testCaseReference, string title,
		string primarySourceId, string outputLanguage, string? focus,
		bool isContextTruncated, IReadOnlyList<TestCaseReviewSource> sources) =>
		TestCaseReviewPayloadSerializer.Serialize(new TestCaseReviewInput
		{
			ProjectReference = projectReference,
			TestCaseReference = testCaseReference,
			ObjectVersion = ProvisionalObjectVersion,
			Title = title,
			PrimarySourceId = primarySourceId,
			OutputLanguage = outputLanguage,
			Focus = focus,
			IsContextTruncated = isContextTruncated,
			Sources = sources
		}).Length;

	private static TestCaseReviewSource Copy(TestCaseReviewSource source) =>
		Copy(source, source.Content, source.IsTruncated);

	private static TestCaseReviewSource Copy(
		TestCaseReviewSource source, string content, bool isTruncated) => new()
	{
		SourceId = source.SourceId,
		DisplayName = source.DisplayName,
		SourceKind = source.SourceKind,
		ProjectReference = source.ProjectReference,
		ObjectReference = source.ObjectReference,
		Content = content,
		IsTruncated = isTruncated,
		Sensitivity = source.Sensitivity
	};
}
