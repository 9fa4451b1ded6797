/*
 * Validates the request, converts each test-case attachment value into the shared review
 * attachment shape, and hands the whole sequence to the shared attachment content materializer.
 * Each source that comes back is wrapped as a test-case review source. Its ids are derived from
 * the attachment id, and its sensitivity is always Internal. The context-truncation flag from the
 * shared materializer is returned unchanged alongside the sources.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Review;

using RuntimeWebMain.AI.TestCaseReview;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>
/// Transient Attachment-Daten ohne EF- oder Designer-State.
/// </summary>
public sealed record TestCaseReviewAttachmentValue(
    int Id,
    string DisplayName,
    string FileName,
    string Remarks,
    bool IsDynamicallyLinked,
    System.IO.FileInfo? ManagedFile,
    System.IO.DirectoryInfo ManagedRoot,
    System.DateTime DateModified);

/// <summary>
/// Materialisiert die Attachments eines Testfalls als Review-Quellen.
/// </summary>
public sealed class GarravioTestCaseReviewAttachmentMaterializer
{
    /// <summary>
    /// Maximale Anzahl materialisierter Attachments.
    /// </summary>
    public const int MaximumAttachments = 4;

    /// <summary>
    /// Maximale Zeichenanzahl je Attachment-Inhalt.
    /// </summary>
    public const int MaximumContentCharactersPerAttachment = 4_000;

    /// <summary>
    /// Maximale Zeichenanzahl aller Attachment-Sektionen zusammen.
    /// </summary>
    public const int MaximumTotalContentCharacters = 8_000;

    /// <summary>
    /// Created once in the constructor from the optional content extractor and reused by every
    /// Materialize call on this instance.
    /// </summary>
    private readonly GarravioAiReviewAttachmentContentMaterializer _materializer;

    /// <summary>
    /// Erstellt den Materializer.
    /// </summary>
    public GarravioTestCaseReviewAttachmentMaterializer(
        RuntimeWebMain.AI.ProjectKnowledge.Content.ProjectContentExtractor? contentExtractor = null)
    {
        _materializer = new GarravioAiReviewAttachmentContentMaterializer(contentExtractor, null);
    }

    /// <summary>
    /// Materialisiert die Attachments eines Testfalls als Review-Quellen.
    /// </summary>
    public TestCaseReviewSourceMaterialization Materialize(
        string projectReference,
        int testCaseId,
        IEnumerable<TestCaseReviewAttachmentValue> values,
        string outputLanguage,
        System.Threading.CancellationToken cancellationToken = default)
    {
        // All argument checks run before any attachment is touched, so invalid input never reaches
        // the shared materializer.
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
        ArgumentNullException.ThrowIfNull(values);

        // Zero and negative test case ids are rejected.
        if (testCaseId <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(testCaseId));
        }

        // The pattern match is exact and case-sensitive, so "DE" or "en-US" throws.
        if (outputLanguage is not ("de" or "en"))
        {
            throw new ArgumentException(
                "Die Ausgabesprache muss 'de' oder 'en' sein.",
                nameof(outputLanguage));
        }

        // The Select projection is lazy, so the conversion runs only as the shared materializer
        // enumerates the values. The cancellation token is passed through to it.
        AiReviewAttachmentContentMaterialization materialization = _materializer.Materialize(
            values.Select(value => new AiReviewAttachmentValue(
                value.Id,
                value.DisplayName,
                value.FileName,
                value.Remarks,
                value.IsDynamicallyLinked,
                value.ManagedFile,
                value.ManagedRoot,
                value.DateModified)),
            outputLanguage,
            cancellationToken);

        // An attachment source with Id 17 becomes SourceId "test-case-attachment:17" and
        // ObjectReference "attachment:17". IsTruncated is copied per source, separately from the
        // overall context flag.
        TestCaseReviewSource[] sources = materialization.Sources
            .Select(source => new TestCaseReviewSource
            {
                SourceId = $"test-case-attachment:{source.Id}",
                DisplayName = source.DisplayName,
                SourceKind = "test_case_attachment",
                ProjectReference = projectReference,
                ObjectReference = $"attachment:{source.Id}",
                Content = source.Content,
                IsTruncated = source.IsTruncated,
                Sensitivity = AiSensitivity.Internal
            })
            .ToArray();

        return new TestCaseReviewSourceMaterialization(sources, materialization.IsContextTruncated);
    }
}
