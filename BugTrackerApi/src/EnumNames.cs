// Other names callers use for members of these enums. They are static members, not enum aliases:
// with duplicate values Enum.ToString()/GetName may return an alias instead of the member's own name.
// They are in the global namespace, so callers that name the enum fully qualified or through a using alias find them.
using BugTrackerType = BugTrackerApi.Common.BugTrackerType;

public static class BugTrackerTypeNames
{
    extension(BugTrackerType)
    {
        public static BugTrackerType TFS => BugTrackerType.AzureDevOps;
        public static BugTrackerType AzureDevOpsConnector => BugTrackerType.AzureDevOps;
        public static BugTrackerType JiraCloud => BugTrackerType.JiraRest;
    }
}
