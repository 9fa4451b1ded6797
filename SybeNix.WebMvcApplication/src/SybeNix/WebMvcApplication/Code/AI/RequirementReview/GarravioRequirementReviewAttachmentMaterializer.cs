/*
 * Turns requirement attachment records into requirement-review sources. Each record is copied into
 * the general AI review attachment shape, and the shared attachment content materializer produces
 * the content. Each resulting source is then rewrapped with requirement-specific identifiers, the
 * project reference and confidential sensitivity.
 */
namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

using RuntimeWebMain.AI.ProjectKnowledge.Content;
using RuntimeWebMain.AI.RequirementReview;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Review;

public sealed class GarravioRequirementReviewAttachmentMaterializer
{
    public const int MaximumAttachments = 4;

    public const int MaximumContentCharactersPerAttachment = 4000;

    public const int MaximumTotalContentCharacters = 8000;

    private readonly GarravioAiReviewAttachmentContentMaterializer _materializer;

    /// <summary>
    /// The optional content extractor is handed straight to the shared materializer; the second
    /// constructor argument is always passed as null here.
    /// </summary>
    public GarravioRequirementReviewAttachmentMaterializer(ProjectContentExtractor? contentExtractor = null)
    {
        _materializer = new(contentExtractor, null);
    }

    /// <summary>
    /// Overload that fixes the output language to "de" and forwards everything else unchanged.
    /// </summary>
    public RequirementReviewSourceMaterialization Materialize(string projectReference, int requirementId, IEnumerable<RequirementReviewAttachmentValue> values, CancellationToken cancellationToken = default)
    {
        return Materialize(projectReference, requirementId, values, "de", cancellationToken);
    }

    public RequirementReviewSourceMaterialization Materialize(string projectReference, int requirementId, IEnumerable<RequirementReviewAttachmentValue> values, string outputLanguage, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);

        ArgumentNullException.ThrowIfNull(values);

        // Each record is copied field by field into an AiReviewAttachmentValue, and the whole
        // sequence goes to the shared materializer in a single call.
        AiReviewAttachmentContentMaterialization materialization = _materializer.Materialize(values.Select(value => new AiReviewAttachmentValue(value.Id, value.DisplayName, value.FileName, value.Remarks, value.IsDynamicallyLinked, value.ManagedFile, value.ManagedRoot, value.DateModified)), outputLanguage, cancellationToken);

        // A source with Id 7 becomes SourceId "requirement-attachment:7" and ObjectReference
        // "attachment:7". Per-source truncation and the overall context-truncation flag are passed
        // through as produced.
        return new(materialization.Sources.Select(source => new RequirementReviewSource { SourceId = $"requirement-attachment:{source.Id}", DisplayName = source.DisplayName, SourceKind = "requirement_attachment", ProjectReference = projectReference, ObjectReference = $"attachment:{source.Id}", Content = source.Content, IsTruncated = source.IsTruncated, Sensitivity = AiSensitivity.Confidential }).ToArray(), materialization.IsContextTruncated);
    }
}
