/*
 * Exposes user-facing texts for content extraction, attachments, contract checks and project
 * knowledge plans. Each text is fetched through WorkflowText.Get by a fixed key formed from
 * AiRuntime_ plus the member name. Every property calls that lookup again on each read, so nothing
 * is cached here, and the result reflects whatever the lookup returns at call time. The members
 * that take a parameter insert that one value into the looked-up text with string.Format under
 * CultureInfo.CurrentUICulture.
 */
using System.Globalization;

namespace RuntimeWebMain.AI;

public static class AiRuntimeLocalization
{
    /// <summary>
    /// The expression-bodied property repeats the key lookup on every access.
    /// </summary>
    public static string ContentFileMissing => WorkflowText.Get("AiRuntime_ContentFileMissing");

    public static string ContentFileEmpty => WorkflowText.Get("AiRuntime_ContentFileEmpty");

    /// <summary>
    /// The limit is formatted with the current UI culture, and a placeholder above {0} in the
    /// looked-up text would make string.Format throw FormatException.
    /// </summary>
    public static string ContentFileOversized(long maximumBytes) =>
        string.Format(CultureInfo.CurrentUICulture, WorkflowText.Get("AiRuntime_ContentFileOversized"), maximumBytes);

    public static string ContentImageWithoutOcr => WorkflowText.Get("AiRuntime_ContentImageWithoutOcr");

    public static string ContentArchiveUnsupported => WorkflowText.Get("AiRuntime_ContentArchiveUnsupported");

    public static string ContentBinaryUnsupported => WorkflowText.Get("AiRuntime_ContentBinaryUnsupported");

    public static string ContentContainsNullBytes => WorkflowText.Get("AiRuntime_ContentContainsNullBytes");

    public static string ContentTextTruncated => WorkflowText.Get("AiRuntime_ContentTextTruncated");

    public static string ContentOpenXmlTooManyParts => WorkflowText.Get("AiRuntime_ContentOpenXmlTooManyParts");

    public static string ContentOpenXmlExpandedLimitExceeded => WorkflowText.Get("AiRuntime_ContentOpenXmlExpandedLimitExceeded");

    /// <summary>
    /// Only the exception type name is passed in, so the message carries no exception text.
    /// </summary>
    public static string ContentPdfReadFailed(string exceptionType) =>
        string.Format(CultureInfo.CurrentUICulture, WorkflowText.Get("AiRuntime_ContentPdfReadFailed"), exceptionType);

    public static string ContentPdfPagesTruncated(int maximumPages) =>
        string.Format(CultureInfo.CurrentUICulture, WorkflowText.Get("AiRuntime_ContentPdfPagesTruncated"), maximumPages);

    public static string ContentPdfWithoutReadableText => WorkflowText.Get("AiRuntime_ContentPdfWithoutReadableText");

    public static string ContentExternalLinkNotRead => WorkflowText.Get("AiRuntime_ContentExternalLinkNotRead");

    public static string ContentOutsideManagedStorage => WorkflowText.Get("AiRuntime_ContentOutsideManagedStorage");

    /// <summary>
    /// As with the PDF message, only the type name of the failure reaches the text.
    /// </summary>
    public static string ContentUnreadable(string exceptionType) =>
        string.Format(CultureInfo.CurrentUICulture, WorkflowText.Get("AiRuntime_ContentUnreadable"), exceptionType);

    public static string DynamicAttachmentMetadataOnly => WorkflowText.Get("AiRuntime_DynamicAttachmentMetadataOnly");

    public static string AttachmentOutsideSafeStorage => WorkflowText.Get("AiRuntime_AttachmentOutsideSafeStorage");

    public static string AttachmentExtractionFailed => WorkflowText.Get("AiRuntime_AttachmentExtractionFailed");

    public static string RequirementsAreaUnavailable => WorkflowText.Get("AiRuntime_RequirementsAreaUnavailable");

    public static string RequirementReviewContractInvalid => WorkflowText.Get("AiRuntime_RequirementReviewContractInvalid");

    public static string TestGenerationContractInvalid => WorkflowText.Get("AiRuntime_TestGenerationContractInvalid");

    public static string TestCaseReviewContractInvalid => WorkflowText.Get("AiRuntime_TestCaseReviewContractInvalid");

    public static string TestDesignContractInvalid => WorkflowText.Get("AiRuntime_TestDesignContractInvalid");

    public static string DeterministicProviderReady => WorkflowText.Get("AiRuntime_DeterministicProviderReady");

    public static string ProjectKnowledgePlanTooLarge => WorkflowText.Get("AiRuntime_ProjectKnowledgePlanTooLarge");

    public static string ProjectKnowledgePlanInvalidJson => WorkflowText.Get("AiRuntime_ProjectKnowledgePlanInvalidJson");

    public static string ProjectKnowledgeSemanticPlanTooLarge => WorkflowText.Get("AiRuntime_ProjectKnowledgeSemanticPlanTooLarge");

    public static string ProjectKnowledgeSemanticPlanInvalidJson => WorkflowText.Get("AiRuntime_ProjectKnowledgeSemanticPlanInvalidJson");

    public static string ProjectKnowledgeSemanticPlanInvalidEnvelope => WorkflowText.Get("AiRuntime_ProjectKnowledgeSemanticPlanInvalidEnvelope");
}
