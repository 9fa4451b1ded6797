/*
 * Holds the configuration keys and Azure DevOps field reference names, checks organization
 * addresses, and turns an organization address, a project GUID and a work item number into a work
 * item edit link. Both public checks rely on TryGetBaseAddress, which also normalizes the accepted
 * address so that relative paths append to it.
 */
using System;
using System.Globalization;

namespace BugTrackerApi.Common
{
    public static class AzureDevOpsSettings
    {
        public const string ProjectIdKey = "AzureDevOps.ProjectId";
        public const string WorkItemTypeKey = "AzureDevOps.WorkItemType";
        public const string DefaultWorkItemType = "Bug";
        public const string AreaPathKey = "System.AreaPath";
        public const string IterationPathKey = "System.IterationPath";
        public const string PriorityKey = "Microsoft.VSTS.Common.Priority";
        public const string SeverityKey = "Microsoft.VSTS.Common.Severity";
        public const string AssignedToKey = "System.AssignedTo";
        public const string TagsKey = "System.Tags";
        public const string StateKey = "System.State";

        public static bool IsValidOrganizationUrl(string address) => TryGetBaseAddress(address, out _);

        public static string GetWorkItemUrl(string organizationUrl, string projectId, string issueId)
        {
            if (
                !TryGetBaseAddress(organizationUrl, out Uri root) ||
                !Guid.TryParse(projectId, out Guid parsedProjectId) || parsedProjectId == Guid.Empty ||
                !int.TryParse(issueId, NumberStyles.None, CultureInfo.InvariantCulture, out int workItemId) || workItemId <= 0)
            {
                return null;
            }

            return new Uri(root, FormattableString.Invariant($"{parsedProjectId:D}/_workitems/edit/{workItemId}")).AbsoluteUri;
        }

        internal static bool TryGetBaseAddress(string address, out Uri root)
        {
            if (
                Uri.TryCreate(address?.Trim(), UriKind.Absolute, out Uri parsed) &&
                (parsed.Scheme == Uri.UriSchemeHttps || (parsed.Scheme == Uri.UriSchemeHttp && parsed.IsLoopback)) &&
                string.IsNullOrEmpty(parsed.UserInfo) && string.IsNullOrEmpty(parsed.Query) && string.IsNullOrEmpty(parsed.Fragment) && !string.IsNullOrEmpty(parsed.Host))
            {
                // Exactly one trailing slash is needed here. Without it, combining with a relative
                // path would replace the last segment, so ".../org" would lose "org".
                root = new Uri(parsed.AbsoluteUri.TrimEnd('/') + "/");
                return true;
            }

            root = null;
            return false;
        }
    }
}
