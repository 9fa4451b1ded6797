/*
 * Carries what a library maintenance page renders for one tab: the access rights, the health,
 * change-impact and stability views, and the duplicate-pair workflow of similar test cases,
 * comparison, merge request and result, archive options and titles. Properties are filled after
 * construction, and the ones defaulting to null! must be assigned before a view reads them.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ChangeImpact;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.LibraryMaintenance;

/// <summary>Values use the same read services as MCP; the Razor pages perform no queries.</summary>
public sealed class LibraryMaintenanceViewModel
{
    public required LibraryMaintenanceAccess Access { get; init; }
    public required string Tab { get; init; }
    public bool UsedFallback { get; init; }
    public LibraryHealthViewModel Health { get; set; } = null!;
    public ChangeImpactViewModel Impact { get; set; } = null!;
    public TestStabilityViewModel Results { get; set; } = null!;
    internal SimilarTestCasePage DuplicatePairs { get; set; } = null!;
    internal SimilarTestCaseDetail[] Comparison { get; set; } = null!;
    internal bool CanEditPair { get; set; }
    internal bool CanAssessPair { get; set; }
    internal LibraryDuplicateMergeRequest? MergeRequest { get; set; }
    internal LibraryDuplicateMergeResult? MergeResult { get; set; }
    /// <summary>
    /// Keyed by an int and starting empty; it has no setter, so callers add entries in place.
    /// </summary>
    internal Dictionary<int, LibraryDuplicateArchiveOption[]> Archives { get; } = [];
    internal string MergeSourceTitle { get; set; } = "";
    internal string MergeTargetTitle { get; set; } = "";
    internal int Anchor { get; set; }
    internal int Candidate { get; set; }
}
