using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public static partial class ProjectStandardImportService
{
    /// <summary>
    /// Every import step runs in one target transaction; applying needs the atomic VistaDB staging
    /// so that a failed import leaves the live file as it was.
    /// </summary>
    static ReleaseReviewTransaction OpenTargetTransaction(Project target, Guid operationId, bool atomic)
    {
        if (operationId == Guid.Empty) throw Error("Invalid");
        return new ReleaseReviewTransaction(target, atomic);
    }

    /// <summary>
    /// The local origin data alone, with the source reported unavailable and no source details.
    /// </summary>
    static ProjectStandardImportOrigin UnavailableOrigin(ProjectStandardLocalOriginLookup local)
        => new(local.HasOrigin, false, local.TestCaseId, local.TargetUniqueId, local.TargetTestUnitId, local.Title,
            local.NamePrefix, local.NameSuffix, local.AppliedRevisionId, null, null, null, null, null, null, null);
}
