/*
 * Mutable data classes that hold a report's designer metadata: display and data-source settings,
 * role permissions, named SQL queries and relations between those queries. The classes have no
 * behaviour of their own. Their collections and nested objects start as empty instances, so
 * callers can add to them without a null check.
 */
using System.Collections.Generic;


namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

internal sealed class ProjectReportDesignerMetadata
{
    public bool ShowReportParametersInputUI { get; set; }
    public string DataSourceProfileId { get; set; } = string.Empty;
    public string PreCalculationAreas { get; set; } = "GeneralPurpose";
    /// <summary>
    /// Unlike the other string properties, this one has no initializer, so it starts as null.
    /// </summary>
    public string RuntimeScriptMigration { get; set; }
    public ProjectReportDesignerPermissions Permissions { get; set; } = new ProjectReportDesignerPermissions();
    public List<ProjectReportDesignerQuery> Queries { get; set; } = new List<ProjectReportDesignerQuery>();
    public List<ProjectReportDesignerRelation> Relations { get; set; } = new List<ProjectReportDesignerRelation>();
}

internal sealed class ProjectReportDesignerPermissions
{
    public bool AllowEveryone { get; set; }
    public bool CanRoleAdministrator { get; set; }
    public bool CanRoleProjectManager { get; set; }
    public bool CanRoleReqManager { get; set; }
    public bool CanRoleTestManager { get; set; }
    public bool CanRoleTester { get; set; }
    public bool NeedDirectPermissions { get; set; }
}

internal sealed class ProjectReportDesignerQuery
{
    public string Name { get; set; } = string.Empty;
    public string Sql { get; set; } = string.Empty;
}

internal sealed class ProjectReportDesignerRelation
{
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Queries are referred to here by their name string, not by object reference, and each side's
    /// columns are kept in a separate list.
    /// </summary>
    public string ParentQueryName { get; set; } = string.Empty;
    public string ChildQueryName { get; set; } = string.Empty;
    public List<string> ParentColumnNames { get; set; } = new List<string>();
    public List<string> ChildColumnNames { get; set; } = new List<string>();
}
