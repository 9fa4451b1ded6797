/*
 * Validates the request, converts test-case attribute values into the shared review attribute
 * shape, and lets the shared attribute content materializer condense them into one block of text.
 * When that block is null, an empty source list is returned. Otherwise exactly one source is
 * built, with ids derived from the test case id and a display name chosen by output language.
 * IsSupportedFieldType forwards to the same shared class, so callers that pre-filter attributes
 * use the same rule as the materialization itself.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Review;

using RuntimeWebMain.AI.TestCaseReview;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>
/// Transient Attribut-Daten ohne EF- oder Designer-State.
/// </summary>
public sealed record TestCaseReviewAttributeValue(
    int Id,
    string Category,
    string Name,
    string Value,
    AttributeStyleFieldType FieldType,
    bool IsInherited);

/// <summary>
/// Materialisiert tatsächliche und vererbte Attributwerte in höchstens eine Review-Quelle.
/// </summary>
public static class GarravioTestCaseReviewAttributeMaterializer
{
    /// <summary>
    /// Maximale Anzahl eigenständig materialisierter Attributwerte in einer Review-Anfrage.
    /// </summary>
    public const int MaximumAttributes = 40;

    /// <summary>
    /// Maximale Zeichenanzahl der Attributsemantik.
    /// </summary>
    public const int MaximumContentCharacters = 6_000;

    /// <summary>
    /// Materialisiert die Attributwerte eines Testfalls als Review-Quelle.
    /// </summary>
    public static TestCaseReviewSourceMaterialization Materialize(
        string projectReference,
        int testCaseId,
        IEnumerable<TestCaseReviewAttributeValue> values,
        string outputLanguage,
        System.Threading.CancellationToken cancellationToken = default)
    {
        // Validation happens before any attribute is converted. A blank or whitespace project
        // reference throws here.
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
        ArgumentNullException.ThrowIfNull(values);

        // Only positive ids are accepted, because the id becomes part of the source ids built
        // below.
        if (testCaseId <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(testCaseId));
        }

        // The match is exact and case-sensitive, so only lowercase "de" or "en" pass.
        if (outputLanguage is not ("de" or "en"))
        {
            throw new ArgumentException(
                "Die Ausgabesprache muss 'de' oder 'en' sein.",
                nameof(outputLanguage));
        }

        // The output language is not passed on to the shared materializer. Here it only selects
        // the display name.
        AiReviewAttributeContent materialization = GarravioAiReviewAttributeContentMaterializer.Materialize(
            values.Select(value => new AiReviewAttributeValue(
                value.Id,
                value.Category,
                value.Name,
                value.Value,
                value.FieldType,
                value.IsInherited)),
            cancellationToken);

        // With no content there is no source, but the truncation flag is still returned, so a
        // caller can tell that attributes were dropped.
        if (materialization.Content is null)
        {
            return new TestCaseReviewSourceMaterialization(
                [],
                materialization.IsContextTruncated);
        }

        // For testCaseId 42 this gives SourceId "test-case:42:attributes" and ObjectReference
        // "test-case:42". "en" selects the English display name, and "de" the German one.
        TestCaseReviewSource source = new()
        {
            SourceId = $"test-case:{testCaseId}:attributes",
            DisplayName = outputLanguage == "en"
                ? "Structured attributes"
                : "Strukturierte Attribute",
            SourceKind = "test_case_attributes",
            ProjectReference = projectReference,
            ObjectReference = $"test-case:{testCaseId}",
            Content = materialization.Content,
            IsTruncated = materialization.IsContextTruncated,
            Sensitivity = AiSensitivity.Internal
        };

        // The single source and the overall result carry the same truncation flag.
        return new TestCaseReviewSourceMaterialization(
            [source],
            materialization.IsContextTruncated);
    }

    /// <summary>
    /// Prüft, ob ein Attributtyp unterstützt wird.
    /// </summary>
    public static bool IsSupportedFieldType(AttributeStyleFieldType fieldType)
    {
        // Delegates to the shared materializer so the supported-type rule is defined in one place.
        return GarravioAiReviewAttributeContentMaterializer.IsSupportedFieldType(fieldType);
    }
}
