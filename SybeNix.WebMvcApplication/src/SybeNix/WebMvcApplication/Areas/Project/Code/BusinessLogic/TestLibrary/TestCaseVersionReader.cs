/*
 * Routes a version API request, by its operation string, to TestCaseVersionService and returns
 * whichever typed result fits: a revision page, one revision, a comparison, an asset or a restore
 * preview. The list path pages revisions and adds the total count, head ID, generation provenance
 * and write permission. When reference baselines are enabled, it also adds which revisions on the
 * page were taken over by a standards import.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Typed version API page with the generation provenance of its own head.
/// </summary>
public sealed class TestCaseVersionPage
{
    public TestCaseRevision[] Items { get; set; } = [];
    public int Total { get; set; }
    public string HeadID { get; set; } = "";
    public bool CanRestore { get; set; }
    /// <summary>
    /// Init-only with no default, so it holds whatever the provenance reader returned when the page
    /// was built.
    /// </summary>
    public RequirementTestGenerationReview GenerationReview { get; init; }
    public string[] TakeoverRevisionIDs { get; set; } = [];
}

/// <summary>
/// Dedicated typed comparison response of the version API.
/// </summary>
public sealed class TestCaseVersionComparison
{
    public TestCaseRevision Before { get; set; } = new();
    public TestCaseRevision After { get; set; } = new();
    public TestCaseVersionDifference[] Differences { get; set; } = [];
}

/// <summary>
/// Dispatches one typed version API operation.
/// Unknown operations are invalid and never coerced into a list.
/// </summary>
public static class TestCaseVersionReader
{
    /// <summary>
    /// The return type is object because the shape depends on the operation. Only "list" uses skip
    /// and take. Any unrecognised operation throws TestCaseVersionException instead of returning a
    /// list.
    /// </summary>
    public static object Read(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string operation, int testCaseID, string revisionID = "", string otherRevisionID = "", string assetID = "", string expectedHead = "", int skip = 0, int take = 25, TestCaseVersionRestoreOptions options = null)
    {
        // "compare" makes three service calls: one to load each side and one to compute their
        // differences.
        return operation switch
        {
            "list" => List(project, user, testCaseID, skip, take),
            "read" => TestCaseVersionService.Get(project, user, testCaseID, revisionID),
            "compare" => new TestCaseVersionComparison
            {
                Before = TestCaseVersionService.Get(project, user, testCaseID, revisionID),
                After = TestCaseVersionService.Get(project, user, testCaseID, otherRevisionID),
                Differences = TestCaseVersionService.Compare(project, user, testCaseID, revisionID, otherRevisionID)
            },
            "asset" => TestCaseVersionService.GetAsset(project, user, testCaseID, revisionID, assetID),
            "restore-preview" => TestCaseVersionService.PreviewRestore(project, user, testCaseID, revisionID, expectedHead, options),
            _ => throw new TestCaseVersionException("Invalid")
        };
    }

    private static TestCaseVersionPage List(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, int testCaseID, int skip, int take)
    {
        TestCaseRevision[] items = TestCaseVersionService.List(project, user, testCaseID, skip, take);
        // The takeover lookup runs only when baselines are enabled and the page has revisions.
        // Otherwise it is left null, which later becomes an empty array.
        System.Collections.Generic.IReadOnlySet<string> takeovers = project.Settings.ReferenceBaselinesEnabled && items.Length > 0
            ? ProjectStandardImportService.TakenOverRevisions(project, user, testCaseID, items) : null;
        return new TestCaseVersionPage
        {
            Items = items,
            GenerationReview = RequirementTestGenerationProvenance.Read(project, user, project.TestCaseManager.GetTestCaseByID(testCaseID)),
            TakeoverRevisionIDs = takeovers == null ? [] : items.Where(version => takeovers.Contains(version.ID)).Select(version => version.ID).ToArray(),
            Total = TestCaseVersionService.Count(project, user, testCaseID),
            HeadID = TestCaseVersionService.Head(project, user, testCaseID),
            CanRestore = project.ObjectPermissionManager.HasUserPermissionOnObject(user, project.TestCaseManager.GetTestCaseByID(testCaseID), AllowedObjectPermissions.WritePermission)
        };
    }
}
