/*
 * Supplies the texts for the project-page AI Chat availability panel from WorkflowText, with each
 * property reading its resource again on access so that the current culture decides the language.
 */
namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Culture-safe access to the project-page AI Chat availability wording.
/// </summary>
public static class ProjectAiChatAvailabilityLocalization
{
    public static string Title => WorkflowText.ProjectAiChatAvailability_Title;
    public static string Heading => WorkflowText.ProjectAiChatAvailability_Heading;
    public static string Explanation => WorkflowText.ProjectAiChatAvailability_Explanation;
    public static string Retry => WorkflowText.ProjectAiChatAvailability_Retry;
    public static string ManageAi => WorkflowText.ProjectAiChatAvailability_ManageAi;
    public static string ManageAccess => WorkflowText.ProjectAiChatAvailability_ManageAccess;
    public static string PermissionReady => WorkflowText.ProjectAiChatAvailability_PermissionReady;
    public static string RuntimeReady => WorkflowText.ProjectAiChatAvailability_RuntimeReady;
    /// <summary>
    /// RuntimeMissing is the counterpart of RuntimeReady. RuntimeMissingDetail is a separate
    /// resource, so its wording is not derived from RuntimeMissing and each can be changed on its
    /// own.
    /// </summary>
    public static string RuntimeMissing => WorkflowText.ProjectAiChatAvailability_RuntimeMissing;
    public static string RuntimeMissingDetail => WorkflowText.ProjectAiChatAvailability_RuntimeMissingDetail;
}
