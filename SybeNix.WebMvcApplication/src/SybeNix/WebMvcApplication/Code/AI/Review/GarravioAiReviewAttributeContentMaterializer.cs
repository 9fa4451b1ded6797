using System.Text.Encodings.Web;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMvcApplication.Code.AI.Review;

/// <summary>
/// A caller-normalized structured attribute value.
/// </summary>
/// <param name="Id">The attribute value identifier.</param>
/// <param name="Category">The attribute category.</param>
/// <param name="Name">The attribute name.</param>
/// <param name="Value">The raw persisted value.</param>
/// <param name="FieldType">The configured Voyager field type.</param>
/// <param name="IsInherited">A value indicating whether the value is inherited from a parent.</param>
public sealed record AiReviewAttributeValue(
    int Id,
    string? Category,
    string? Name,
    string? Value,
    AttributeStyleFieldType FieldType,
    bool IsInherited);

/// <summary>
/// An allow-listed and normalized attribute reference.
/// </summary>
/// <param name="Content">The bounded newline-separated JSON objects, or null when none remain.</param>
/// <param name="IsContextTruncated">A value indicating whether at least one value was omitted or shortened.</param>
public sealed record AiReviewAttributeContent(string? Content, bool IsContextTruncated);

/// <summary>
/// Materializes only known-safe Voyager attribute types and excludes image and binary values.
/// </summary>
public static class GarravioAiReviewAttributeContentMaterializer
{
    public const int MaximumAttributes = 40;
    public const int MaximumContentCharacters = 6_000;
    private const int MaximumNameCharacters = 200;
    private const int MaximumValueCharacters = 1_500;
    /// <summary>
    /// A type must be in this allow-list and also absent from the deny-list, so adding a type to
    /// the allow-list alone cannot expose a denied one.
    /// </summary>
    private static readonly HashSet<AttributeStyleFieldType> SupportedFieldTypes =
    [
        AttributeStyleFieldType.TextBox,
        AttributeStyleFieldType.MemoBox,
        AttributeStyleFieldType.FloatBox,
        AttributeStyleFieldType.IntegerBox,
        AttributeStyleFieldType.ComboBox,
        AttributeStyleFieldType.Boolean,
        AttributeStyleFieldType.HTMLTextBox,
        AttributeStyleFieldType.Date,
        AttributeStyleFieldType.Time
    ];

    private static readonly HashSet<AttributeStyleFieldType> NeverMaterializedFieldTypes =
    [
        AttributeStyleFieldType.LookUpEdit,
        AttributeStyleFieldType.Image,
        AttributeStyleFieldType.PasswordBox,
        AttributeStyleFieldType.File,
        AttributeStyleFieldType.ListBox
    ];

    /// <summary>
    /// Relaxed escaping keeps umlauts and other non-ASCII characters readable in the JSON. The
    /// output is treated as text and is not embedded in HTML.
    /// </summary>
    private static readonly JsonSerializerOptions SerializerOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    /// <summary>
    /// Builds deterministic attribute context and never exposes form field names.
    /// </summary>
    /// <param name="values">Already authorized business entity values.</param>
    /// <param name="cancellationToken">The request cancellation token.</param>
    public static AiReviewAttributeContent Materialize(IEnumerable<AiReviewAttributeValue> values, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(values);
        var safe = new List<string>();
        bool truncated = false;
        // Sorting by category, then name, then id, ignoring case, makes the output the same for
        // the same set of values.
        foreach (AiReviewAttributeValue value in values.OrderBy(v => v.Category, StringComparer.OrdinalIgnoreCase).ThenBy(v => v.Name, StringComparer.OrdinalIgnoreCase).ThenBy(v => v.Id))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Unsupported and blank values are skipped before the cap is checked, so they never
            // use one of the 40 slots.
            if (!IsSupportedFieldType(value.FieldType) || string.IsNullOrWhiteSpace(value.Value))
            {
                continue;
            }

            // The 41st value that would be included sets the truncated flag and ends the loop.
            if (safe.Count >= MaximumAttributes)
            {
                truncated = true;
                break;
            }

            MaterializedReviewText category = GarravioAiReviewTextMaterializer.NormalizePlainText(value.Category, MaximumNameCharacters);
            MaterializedReviewText name = GarravioAiReviewTextMaterializer.NormalizePlainText(value.Name, MaximumNameCharacters);
            MaterializedReviewText materialized = value.FieldType == AttributeStyleFieldType.HTMLTextBox
                ? GarravioAiReviewTextMaterializer.NormalizeHtml(value.Value, MaximumValueCharacters)
                : GarravioAiReviewTextMaterializer.NormalizePlainText(value.Value, MaximumValueCharacters);
            // HTML that is only markup normalizes to empty and is skipped without being flagged as
            // truncated.
            if (string.IsNullOrEmpty(materialized.Value))
            {
                continue;
            }

            truncated |= category.IsTruncated || name.IsTruncated || materialized.IsTruncated;
            safe.Add(JsonSerializer.Serialize(new
            {
                category = category.Value,
                name = name.Value,
                fieldType = value.FieldType.DeclaredName(),
                source = value.IsInherited ? "inherited" : "direct",
                value = materialized.Value
            }, SerializerOptions));
        }

        if (safe.Count == 0)
        {
            return new AiReviewAttributeContent(null, truncated);
        }

        // Each object is built whole, and only whole lines that fit within 6,000 characters are
        // joined, so no JSON line is left incomplete.
        int kept = 0;
        int length = 0;
        while (kept < safe.Count && length + (kept > 0 ? 1 : 0) + safe[kept].Length <= MaximumContentCharacters)
        {
            length += (kept > 0 ? 1 : 0) + safe[kept].Length;
            kept++;
        }

        if (kept == 0)
        {
            return new AiReviewAttributeContent(null, true);
        }

        MaterializedReviewText content = GarravioAiReviewTextMaterializer.LimitNormalizedText(string.Join('\n', safe.Take(kept)), MaximumContentCharacters);
        return new AiReviewAttributeContent(content.Value, truncated || content.IsTruncated || kept < safe.Count);
    }

    /// <summary>
    /// Returns a value indicating whether a Voyager field type has an inert text representation.
    /// </summary>
    /// <param name="fieldType">The field type to evaluate.</param>
    public static bool IsSupportedFieldType(AttributeStyleFieldType fieldType)
    {
        return SupportedFieldTypes.Contains(fieldType) && !NeverMaterializedFieldTypes.Contains(fieldType);
    }
}
