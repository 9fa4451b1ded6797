/*
 * Turns a test case's variants into bounded, line-based text sources for an AI review. Materialize
 * drops duplicate variant Ids, puts primary variants first and takes at most eight. Each variant
 * goes to MaterializeOne with a character budget drawn from a shared 24000-character pool.
 * MaterializeOne normalizes the title, the three fields and the quick-row cells through
 * GarravioAiReviewTextMaterializer and writes them as key=value lines. Any cut at any level sets a
 * truncation flag that is carried up into the returned materialization.
 */
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI.TestCaseReview;
using SybeNix.WebMvcApplication.Code.AI.Review;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

public static class GarravioTestCaseReviewVariantMaterializer
{
	public const int MaximumVariants = 8;
	public const int MaximumQuickRowsPerVariant = 30;
	public const int MaximumCellsPerQuickRow = 12;
	public const int MaximumContentCharactersPerVariant = 4000;
	public const int MaximumTotalContentCharacters = 24000;
	private const int MaximumTitleCharacters = 300;
	private const int MaximumFieldCharacters = 1500;
	private const int MaximumCellNameCharacters = 200;
	private const int MaximumCellValueCharacters = 500;
	private const string TruncationMarker = "\ncontext_truncated=true";

	private static readonly JsonSerializerOptions SerializerOptions = new()
	{
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
	};

	public static TestCaseReviewSourceMaterialization Materialize(
		string projectReference,
		int testCaseId,
		IEnumerable<TestCaseReviewVariantValue> values,
		string outputLanguage,
		CancellationToken cancellationToken = default)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
		ArgumentNullException.ThrowIfNull(values);
		if (testCaseId <= 0) throw new ArgumentOutOfRangeException(nameof(testCaseId));
		if (outputLanguage is not ("de" or "en")) throw new ArgumentException(
			"Die Ausgabesprache muss 'de' oder 'en' sein.",
			nameof(outputLanguage));
		// GroupBy keeps the first occurrence of each Id, the bool sort puts primary variants
		// first, and ThenBy on the original index keeps input order within each group, e.g. [A,
		// B(primary), A, C] becomes [B, A, C].
		TestCaseReviewVariantValue[] orderedValues = values
			.Select(static (value, index) => new { Value = value, Index = index })
			.GroupBy(static item => item.Value.Id)
			.Select(static group => group.First())
			.OrderByDescending(static item => item.Value.IsPrimary)
			.ThenBy(static item => item.Index)
			.Select(static item => item.Value)
			.ToArray();
		// Having more than eight distinct variants marks the whole result truncated even if every
		// kept variant fits.
		bool truncated = orderedValues.Length > MaximumVariants;
		int remaining = MaximumTotalContentCharacters;
		List<TestCaseReviewSource> variants = [];
		foreach (TestCaseReviewVariantValue variant in orderedValues.Take(MaximumVariants))
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Each call needs room for at least the marker, so this also guarantees that
			// maximumCharacters in MaterializeOne is never below the marker length.
			if (remaining < TruncationMarker.Length)
			{
				truncated = true;
				break;
			}

			// The budget is the smaller of 4000 and what is left, e.g. after five variants of 4000
			// characters and one of 3990, the seventh variant gets 10.
			TestCaseReviewSource materialized = MaterializeOne(
				projectReference,
				testCaseId,
				variant,
				outputLanguage,
				Math.Min(MaximumContentCharactersPerVariant, remaining),
				cancellationToken);
			// Content never exceeds the budget it was given, so remaining never goes negative.
			remaining -= materialized.Content.Length;
			truncated |= materialized.IsTruncated;
			variants.Add(materialized);
		}

		return new TestCaseReviewSourceMaterialization(variants, truncated);
	}

	private static TestCaseReviewSource MaterializeOne(
		string projectReference,
		int testCaseId,
		TestCaseReviewVariantValue variant,
		string outputLanguage,
		int maximumCharacters,
		CancellationToken cancellationToken)
	{
		MaterializedReviewText title = GarravioAiReviewTextMaterializer.NormalizePlainText(
			variant.Title,
			MaximumTitleCharacters);
		// A title that is empty after normalization gets a localized default such as "Variant 7",
		// not flagged as truncated because nothing was cut.
		if (string.IsNullOrEmpty(title.Value))
		{
			title = new MaterializedReviewText(
				variant.IsPrimary
					? string.Equals(outputLanguage, "en", StringComparison.Ordinal)
						? "Primary variant"
						: "Primärvariante"
					: string.Equals(outputLanguage, "en", StringComparison.Ordinal)
						? $"Variant {variant.Id}"
						: $"Variante {variant.Id}",
				false);
		}

		MaterializedVariantField preconditions = MaterializeField(variant.Preconditions);
		MaterializedVariantField steps = MaterializeField(variant.Steps);
		MaterializedVariantField expectedResults = MaterializeField(variant.ExpectedResults);
		bool truncated = variant.IsTruncated
			|| title.IsTruncated
			|| preconditions.IsTruncated
			|| steps.IsTruncated
			|| expectedResults.IsTruncated;
		List<string> lines =
		[
			$"variant_id={variant.Id}",
			"variant_role=" + (variant.IsPrimary ? "primary" : "additional"),
			"variant_title=" + Json(title.Value),
			"preconditions_origin=" + preconditions.Origin,
			"preconditions=" + Json(preconditions.Text),
			"steps_origin=" + steps.Origin,
			"steps=" + Json(steps.Text),
			"expected_results_origin=" + expectedResults.Origin,
			"expected_results=" + Json(expectedResults.Text)
		];
		// quick_row_count reports the full row count, even when rows beyond 30 are dropped and
		// only flagged.
		TestCaseReviewQuickRowValue[] quickRows = variant.QuickRows.ToArray();
		truncated |= quickRows.Length > MaximumQuickRowsPerVariant;
		lines.Add($"quick_row_count={quickRows.Length}");
		foreach (TestCaseReviewQuickRowValue row in quickRows.Take(MaximumQuickRowsPerVariant))
		{
			cancellationToken.ThrowIfCancellationRequested();
			TestCaseReviewQuickCellValue[] cells = row.Cells.ToArray();
			truncated |= row.IsTruncated || cells.Length > MaximumCellsPerQuickRow;
			// A row without cells still gets a line so that its Id appears in the output.
			if (cells.Length == 0)
				lines.Add($"quick_row={row.Id}; cells=0");

			foreach (TestCaseReviewQuickCellValue cell in cells.Take(MaximumCellsPerQuickRow))
			{
				MaterializedReviewText fieldName = GarravioAiReviewTextMaterializer.NormalizePlainText(
					cell.FieldName,
					MaximumCellNameCharacters);
				if (string.IsNullOrEmpty(fieldName.Value))
					fieldName = new MaterializedReviewText($"Feld {cell.Id}", false);

				MaterializedReviewText value = GarravioAiReviewTextMaterializer.NormalizeHtml(
					cell.HtmlValue,
					MaximumCellValueCharacters);
				truncated |= fieldName.IsTruncated || value.IsTruncated;
				lines.Add($"quick_row={row.Id}; field={Json(fieldName.Value)}; value={Json(value.Value)}");
			}
		}

		string content = string.Join('\n', lines);
		// The marker is added before the length check, so an over-long body is cut to the budget
		// minus the marker and then ends with exactly one marker after the cut.
		if (truncated) content += TruncationMarker;
		if (content.Length > maximumCharacters)
		{
			truncated = true;
			int materialLimit = maximumCharacters - TruncationMarker.Length;
			// materialLimit is zero only when the budget equals the marker length, and then the
			// content is the marker alone.
			content = materialLimit == 0
				? TruncationMarker
				: GarravioAiReviewTextMaterializer.LimitNormalizedText(content, materialLimit).Value
					+ TruncationMarker;
		}

		return new TestCaseReviewSource
		{
			SourceId = $"test-case:{testCaseId}:variant:{variant.Id}",
			DisplayName = title.Value,
			SourceKind = "test_case_variant",
			ProjectReference = projectReference,
			ObjectReference = $"test-case-variant:{variant.Id}",
			Content = content,
			IsTruncated = truncated,
			Sensitivity = AiSensitivity.Internal
		};
	}

	private static MaterializedVariantField MaterializeField(TestCaseReviewVariantFieldValue field)
	{
		MaterializedReviewText text = GarravioAiReviewTextMaterializer.NormalizeHtml(
			field.EffectiveHtml,
			MaximumFieldCharacters);
		// "direct" means the variant holds its own value even if that value normalizes to empty;
		// otherwise non-empty effective text counts as "inherited", and empty text counts as
		// "missing".
		string origin = field.HasDirectValue
			? "direct"
			: string.IsNullOrEmpty(text.Value) ? "missing" : "inherited";
		return new MaterializedVariantField(origin, text.Value, text.IsTruncated);
	}

	/// <summary>
	/// The value is written as a quoted JSON string literal, and the relaxed encoder leaves
	/// non-ASCII letters such as umlauts unescaped.
	/// </summary>
	private static string Json(string value)
	{
		return JsonSerializer.Serialize(value, SerializerOptions);
	}

	private sealed record MaterializedVariantField(string Origin, string Text, bool IsTruncated);
}
