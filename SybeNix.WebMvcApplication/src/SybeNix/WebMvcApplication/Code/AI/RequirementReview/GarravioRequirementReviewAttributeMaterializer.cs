/*
 * Condenses a requirement's attribute values into at most one requirement-review source. Values
 * are copied into the general AI review attribute shape and rendered by the shared attribute
 * content materializer. When that yields text, it is wrapped as a single confidential source whose
 * display name follows the output language. Field-type support checks are delegated to the same
 * shared materializer.
 */
namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

using RuntimeWebMain.AI.RequirementReview;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;

using SybeNix.WebMvcApplication.Code.AI.Review;

public static class GarravioRequirementReviewAttributeMaterializer
{
    public const int MaximumAttributes = 40;

    public const int MaximumContentCharacters = 6000;

    /// <summary>
    /// Overload that fixes the output language to "de".
    /// </summary>
    public static RequirementReviewSourceMaterialization Materialize(string projectReference, int requirementId, IEnumerable<RequirementReviewAttributeValue> values, CancellationToken cancellationToken = default)
    {
        return Materialize(projectReference, requirementId, values, "de", cancellationToken);
    }

    public static RequirementReviewSourceMaterialization Materialize(string projectReference, int requirementId, IEnumerable<RequirementReviewAttributeValue> values, string outputLanguage, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
        ArgumentNullException.ThrowIfNull(values);

        AiReviewAttributeContent materialized = GarravioAiReviewAttributeContentMaterializer.Materialize(values.Select(value => new AiReviewAttributeValue(value.Id, value.Category, value.Name, value.Value, value.FieldType, value.IsInherited)), cancellationToken);

        // When nothing is rendered, no source is returned, but the context-truncation flag is
        // still passed back.
        if (materialized.Content is null)
            return new([], materialized.IsContextTruncated);

        // For requirement 12 this yields SourceId "requirement:12:attributes". An outputLanguage
        // of "en" or "EN" selects the English display name, and any other value selects the German
        // one. IsTruncated reuses the context-truncation flag.
        return new([new RequirementReviewSource { SourceId = $"requirement:{requirementId}:attributes", DisplayName = string.Equals(outputLanguage, "en", StringComparison.OrdinalIgnoreCase) ? "Structured attributes" : "Strukturierte Attribute", SourceKind = "requirement_attributes", ProjectReference = projectReference, ObjectReference = $"requirement:{requirementId}", Content = materialized.Content, IsTruncated = materialized.IsContextTruncated, Sensitivity = AiSensitivity.Confidential }], materialized.IsContextTruncated);
    }

    /// <summary>
    /// Delegates to the shared materializer, so the set of supported field types is decided there.
    /// </summary>
    public static bool IsSupportedFieldType(AttributeStyleFieldType fieldType)
    {
        return GarravioAiReviewAttributeContentMaterializer.IsSupportedFieldType(fieldType);
    }
}
