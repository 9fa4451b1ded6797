/*
 * Supplies the error and validation messages of the AI web features as static members over
 * WorkflowText entries, read afresh on every access. Most return the stored text as is.
 * FieldMaximumLength and FieldRange fill their arguments into the entry with string.Format under
 * CultureInfo.CurrentCulture.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

public static class AiWebLocalization
{
    public static string InvalidAttachmentMetadata => WorkflowText.AiWeb_InvalidAttachmentMetadata;
    public static string ExecutionHasNoResult => WorkflowText.AiWeb_ExecutionHasNoResult;
    public static string AuthenticatedContextUnavailable => WorkflowText.AiWeb_AuthenticatedContextUnavailable;
    public static string InvalidRequestJson => WorkflowText.AiWeb_InvalidRequestJson;
    public static string AiUnavailableForUser => WorkflowText.AiWeb_AiUnavailableForUser;
    public static string ExecutionCancelled => WorkflowText.AiWeb_ExecutionCancelled;
    public static string ExecutionInterrupted => WorkflowText.AiWeb_ExecutionInterrupted;
    public static string GovernanceLimitRejected => WorkflowText.AiWeb_GovernanceLimitRejected;
    public static string SemanticPlanningTimedOut => WorkflowText.AiWeb_SemanticPlanningTimedOut;
    public static string SemanticPlanningCancelled => WorkflowText.AiWeb_SemanticPlanningCancelled;
    public static string SemanticPlanningOutcomeUnknown => WorkflowText.AiWeb_SemanticPlanningOutcomeUnknown;
    public static string SemanticPlanningIncomplete => WorkflowText.AiWeb_SemanticPlanningIncomplete;
    public static string TestDesignWrongProject => WorkflowText.AiWeb_TestDesignWrongProject;
    public static string TestDesignUnavailable => WorkflowText.AiWeb_TestDesignUnavailable;
    public static string TestCaseReviewWrongProject => WorkflowText.AiWeb_TestCaseReviewWrongProject;
    public static string TestCaseReviewUnavailable => WorkflowText.AiWeb_TestCaseReviewUnavailable;
    public static string RequirementReviewWrongProject => WorkflowText.AiWeb_RequirementReviewWrongProject;
    public static string RequirementReviewUnavailable => WorkflowText.AiWeb_RequirementReviewUnavailable;
    public static string TestGenerationWrongProject => WorkflowText.AiWeb_TestGenerationWrongProject;
    public static string TestGenerationUnavailable => WorkflowText.AiWeb_TestGenerationUnavailable;
    public static string ProjectChatWrongSession => WorkflowText.AiWeb_ProjectChatWrongSession;
    public static string ProjectChatRequestRunning => WorkflowText.AiWeb_ProjectChatRequestRunning;
    public static string ProjectChatExecutionWrongContext => WorkflowText.AiWeb_ProjectChatExecutionWrongContext;
    public static string ProjectContextUnavailable => WorkflowText.AiWeb_ProjectContextUnavailable;
    public static string ProjectContextMismatch => WorkflowText.AiWeb_ProjectContextMismatch;
    public static string MissingChatTitle => WorkflowText.AiWeb_MissingChatTitle;
    public static string MissingPinStatus => WorkflowText.AiWeb_MissingPinStatus;
    public static string LoginNameRequired => WorkflowText.AiWeb_LoginNameRequired;
    public static string FieldRequired => WorkflowText.AiWeb_FieldRequired;
    /// <summary>
    /// maximumLength fills placeholder {0} and is formatted with the current culture, so any
    /// numeric format in the entry decides digit grouping. If the entry references an index above
    /// {0}, string.Format throws FormatException because only one argument is supplied.
    /// </summary>
    public static string FieldMaximumLength(int maximumLength) =>
        string.Format(CultureInfo.CurrentCulture, WorkflowText.AiWeb_FieldMaximumLength, maximumLength);
    /// <summary>
    /// minimum and maximum fill {0} and {1}. Because they are typed as object, IFormattable values
    /// such as doubles follow the current culture, so a minimum of 0.5 appears as 0,5 under de-DE.
    /// A null argument appears as empty text. Value-type arguments are boxed on each call.
    /// </summary>
    public static string FieldRange(object minimum, object maximum) =>
        string.Format(CultureInfo.CurrentCulture, WorkflowText.AiWeb_FieldRange, minimum, maximum);
    public static string FieldInvalidUrl => WorkflowText.AiWeb_FieldInvalidUrl;
}
