/*
 * Plain data holders carry report designer state between pages, requests and the client, with no
 * behavior of their own. Each string property defaults to an empty string and each collection to
 * an empty list, so a new instance holds no null there. The exceptions are the nullable
 * DataSourceProfileId and the nested Permissions and DesignerModel objects, which start as fresh
 * default instances. The definition model bundles a report's settings with its permissions, data
 * sources, queries and relations.
 */
namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.ViewModels;

public sealed class ReportDesignerDefinitionViewModel
{
    public string Report { get; set; } = string.Empty;
    public string ProjectName { get; set; } = string.Empty;
    public string ReportName { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    /// <summary>
    /// The only nullable string in the definition, so an unset profile stays null rather than
    /// becoming an empty string.
    /// </summary>
    public string? DataSourceProfileId { get; set; }
    public bool ShowReportParametersInputUI { get; set; }
    public bool PrecalculateQuantities { get; set; }
    public bool PrecalculateHierarchyPath { get; set; }
    public bool PrecalculateItems { get; set; }
    public bool PrecalculateQuickTestCases { get; set; }
    /// <summary>
    /// Starts as a new permissions object whose flags are all false until set.
    /// </summary>
    public ReportDesignerPermissionsViewModel Permissions { get; set; } = new();
    /// <summary>
    /// Collection expressions give each instance its own empty list, so adding to one model never
    /// affects another.
    /// </summary>
    public List<ReportDesignerDataSourceViewModel> DataSources { get; set; } = [];
    public List<ReportDesignerQueryViewModel> Queries { get; set; } = [];
    public List<ReportDesignerRelationViewModel> Relations { get; set; } = [];
}

public sealed class ReportDesignerDataSourceViewModel
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Provider { get; set; } = string.Empty;
    /// <summary>
    /// False for a profile the report names that is no longer offered.
    /// </summary>
    public bool IsAvailable { get; set; } = true;
}

public sealed class ReportDesignerQueryViewModel
{
    public string Name { get; set; } = string.Empty;
    public string Sql { get; set; } = string.Empty;
}

public sealed class ReportDesignerListItemViewModel
{
    public string Token { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public bool IsProjectReport { get; set; }
    /// <summary>
    /// Defaults to zero when no count is assigned.
    /// </summary>
    public int VersionCount { get; set; }
}

public sealed class ReportDesignerIndexViewModel
{
    public string ProjectName { get; set; } = string.Empty;
    public IReadOnlyList<string> Categories { get; set; } = [];
    public IReadOnlyList<ReportDesignerListItemViewModel> Reports { get; set; } = [];
}

public sealed class ReportDesignerVersionsViewModel
{
    public string Report { get; set; } = string.Empty;
    public string ReportName { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public IReadOnlyList<ReportDesignerVersionViewModel> Versions { get; set; } = [];
}

public sealed class ReportDesignerEditViewModel
{
    public string Report { get; set; } = string.Empty;
    public string ProjectName { get; set; } = string.Empty;
    public string ReportName { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public bool IsProjectReport { get; set; }
    public int VersionCount { get; set; }
    /// <summary>
    /// Initialized to a new default designer model so views can read it without a null check.
    /// </summary>
    public DevExpress.XtraReports.Web.ReportDesigner.ReportDesignerModel DesignerModel { get; set; } = new();
}

public sealed class ReportDesignerPermissionsViewModel
{
    public bool AllowEveryone { get; set; }
    public bool CanRoleAdministrator { get; set; }
    public bool CanRoleProjectManager { get; set; }
    public bool CanRoleReqManager { get; set; }
    public bool CanRoleTestManager { get; set; }
    public bool CanRoleTester { get; set; }
    public bool NeedDirectPermissions { get; set; }
}

public sealed class ReportDesignerRelationViewModel
{
    public string Name { get; set; } = string.Empty;
    public string ParentQueryName { get; set; } = string.Empty;
    public string ChildQueryName { get; set; } = string.Empty;
    /// <summary>
    /// A single string even though the name is plural; how several column names would be joined is
    /// not set here.
    /// </summary>
    public string ParentColumnNames { get; set; } = string.Empty;
    public string ChildColumnNames { get; set; } = string.Empty;
}

public sealed class ReportDesignerQueryPreviewRequest
{
    public string Report { get; set; } = string.Empty;
    /// <summary>
    /// Unlike the definition model, this id is non-nullable and falls back to an empty string.
    /// </summary>
    public string DataSourceProfileId { get; set; } = string.Empty;
    public string Sql { get; set; } = string.Empty;
}

/// <summary>Immutable metadata of one stored report version.</summary>
public sealed class ReportDesignerVersionViewModel
{
    /// <summary>
    /// Init-only setters allow values only while the object is being created, which keeps each
    /// version record fixed afterwards.
    /// </summary>
    public string Id { get; init; } = string.Empty;
    public string Reason { get; init; } = string.Empty;
    public DateTime CreatedAt { get; init; }
    /// <summary>
    /// Declared as long, so lengths beyond the int range still fit.
    /// </summary>
    public long Length { get; init; }
}
