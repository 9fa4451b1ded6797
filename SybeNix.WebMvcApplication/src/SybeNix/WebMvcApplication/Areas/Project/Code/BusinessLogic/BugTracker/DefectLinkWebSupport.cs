/*
 * Helpers for turning defect-link inputs into a reference string and a localized failure message.
 * IssueReference picks the identifier to show, and FailureMessage maps a DefectLinkCode to text,
 * using that reference only in its fallback case.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker
{
    internal sealed record DefectLinkProviderContext(
        BugTrackerModule Module,
        ProjectPropertyGridProvider ProjectProvider,
        BugTrackerPropertyGridProviderBase OwnerProvider,
        int ProjectId,
        Guid? AzureProjectId,
        Dictionary<string, string> AdvancedSettings);

    public static class DefectLinkWebSupport
    {
        /// <summary>
        /// Priority is alternativeIssueId, then key, then issueId; e.g. ("ABC-1", "42", "  ") gives
        /// "ABC-1".
        /// </summary>
        public static string IssueReference(string key, string issueId, string alternativeIssueId)
        {
            return FirstValue(alternativeIssueId, key, issueId);
        }

        public static string FailureMessage(
            DefectLinkCode code,
            string issueReference,
            string ownerNotFoundMessage,
            string linkNotFoundMessage)
        {
            // Denied yields the same caller-supplied text as LinkNotFound. Any unlisted code falls
            // to the formatted message, with a null reference inserted as empty.
            return code switch
            {
                DefectLinkCode.OwnerNotFound => ownerNotFoundMessage,
                DefectLinkCode.LinkNotFound or DefectLinkCode.Denied => linkNotFoundMessage,
                DefectLinkCode.ProviderDisabled => WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F,
                DefectLinkCode.ProviderNotConfigured => WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB,
                DefectLinkCode.ProviderProjectNotConfigured => WebUiRes.UiNoBugTrackerProjectIsConfiguredForThis_62A309FE,
                DefectLinkCode.MultipleLinksDenied => WebUiRes.UiThisTestCaseAlreadyHasALinkedBug_29E6F5AF,
                _ => string.Format(System.Globalization.CultureInfo.CurrentCulture, WebUiRes.UiTheIssueId0CouldNotBeLinked_2546334D, issueReference ?? string.Empty),
            };
        }

        private static string FirstValue(params string?[] values)
        {
            // Each value is trimmed before testing, so results carry no surrounding whitespace.
            // Null or all-blank input yields an empty string, never null.
            return values.Select(value => value?.Trim()).FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;
        }
    }
}
