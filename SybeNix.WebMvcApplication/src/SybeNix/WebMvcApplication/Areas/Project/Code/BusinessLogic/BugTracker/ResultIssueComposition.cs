/*
 * Carries the outcome of a defect workflow step back to the web layer, and turns provider-neutral
 * workflow codes into text for the user. ResultIssueReceipt pairs an outcome and a code with
 * optional issue identity, result id and an attachment flag. ResultIssueDraft describes the field
 * and attachment choices offered before submission. DefectWorkflowWebSupport turns posted
 * dictionaries into field values and maps codes to localized messages.
 */
using System.Net;
using RuntimeWebMain.AI.Actions;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

public sealed record ResultIssueReceipt(
    ResultIssueOutcome Outcome,
    DefectWorkflowCode Code,
    string? IssueDisplayId = null,
    string? IssueUrl = null,
    int? ResultId = null,
    bool AttachmentsIncomplete = false)
{
    /// <summary>
    /// Internal and init-only, so code outside the assembly can't see these tracker rejection
    /// details, and they can only be set when the receipt is created or copied with a
    /// with-expression.
    /// </summary>
    internal HttpStatusCode? AzureDevOpsRejection { get; init; }
    internal string? TrackerRejectionMessage { get; init; }
}

public sealed record ResultIssueDraft(
    DefectWorkflowCode Code,
    Guid RequestId,
    IReadOnlyList<DefectFieldDefinition> Fields,
    IReadOnlyList<DefectAttachmentOption> Attachments,
    bool CanAttach,
    bool AttachmentsRequired,
    bool IsGitHub = false);

/// <summary>
/// Adapts MVC/JSON values to the provider-neutral defect workflow and renders
/// the shared codes with the existing web bug-tracker compatibility strings.
/// </summary>
public static class DefectWorkflowWebSupport
{
    /// <summary>
    /// A null dictionary gives an empty array, and null values become empty strings, so no
    /// DefectFieldValue carries a null value.
    /// </summary>
    public static IReadOnlyList<DefectFieldValue> FieldValues(
        IReadOnlyDictionary<string, string>? values)
        => (values ?? new Dictionary<string, string>())
            .Select(item => new DefectFieldValue(item.Key, item.Value ?? string.Empty))
            .ToArray();

    /// <summary>
    /// Callers supply the owner and link texts. Denied returns the same text as LinkNotFound, so
    /// the two can't be told apart from the message. Any code not listed falls back to the generic
    /// invalid-fields text.
    /// </summary>
    public static string FailureMessage(
        DefectWorkflowCode code,
        string ownerNotFoundMessage,
        string linkNotFoundMessage)
        => code switch
        {
            DefectWorkflowCode.OwnerNotFound => ownerNotFoundMessage,
            DefectWorkflowCode.LinkNotFound or DefectWorkflowCode.Denied => linkNotFoundMessage,
            DefectWorkflowCode.ProviderDisabled =>
                WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F,
            DefectWorkflowCode.ProviderNotConfigured =>
                WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB,
            DefectWorkflowCode.ProviderProjectNotConfigured =>
                WebUiRes.UiNoBugTrackerProjectIsConfiguredForThis_62A309FE,
            DefectWorkflowCode.MultipleLinksDenied =>
                WebUiRes.UiThisTestCaseAlreadyHasALinkedBug_29E6F5AF,
            DefectWorkflowCode.RequiredFieldMissing =>
                WebUiRes.UiRequiredField_Manual,
            DefectWorkflowCode.EmptyComment =>
                WebUiRes.UiEnterACommentOrSelectAtLeastOne_EEDDF514,
            DefectWorkflowCode.ExternalIssueInvalid or DefectWorkflowCode.ExternalIssueChanged =>
                AiActionLocalization.Error(AiActionErrorCode.TestCaseContextInvalid),
            _ => WebUiRes.UiBugTrackerBugEnteringFieldsAreInvalid_Manual,
        };
}
