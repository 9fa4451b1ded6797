using RuntimeWebMain.AI.FailureAnalysis;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

/// <summary>
/// What the failure-cluster and failure-recurrence readings of
/// GarravioProjectKnowledgeDataSource.FailureReadingsUsersAndConfiguration.cs call: the failure filter, the record names and the user
/// the data source reads for.
/// </summary>
public sealed partial class GarravioProjectKnowledgeDataSource
{
    /// <summary>The user this data source reads for.</summary>
    private User User => _user;

    /// <summary>A result whose outcome mode is Failure.</summary>
    private static bool IsFailure(ProjectKnowledgeItem item) =>
        ProjectKnowledgeLambdas.Instance.IsFailureOutcome(item);

    /// <summary>The cluster's representative description, else its localized basis.</summary>
    private static string LocalizeClusterName(ProjectFailureCluster cluster) =>
        string.IsNullOrWhiteSpace(cluster.RepresentativePreview)
            ? ProjectKnowledgeLocalization.FailureClusterBasisValue(cluster.Basis.ToString())
            : cluster.RepresentativePreview;

    /// <summary>The recurrence's description, else its localized basis.</summary>
    private static string LocalizeRecurrenceName(ProjectFailureRecurrence recurrence) =>
        string.IsNullOrWhiteSpace(recurrence.EvidenceSummary)
            ? ProjectKnowledgeLocalization.FailureRecurrenceBasisValue(recurrence.Basis.ToString())
            : recurrence.EvidenceSummary;

    private sealed partial record DirectAttachmentMetadata
    {
        public int DirectAttachmentCount => Count;
    }
}
