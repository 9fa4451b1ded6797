/*
 * Serves the definition side of the web report designer, in four parts: a JSON schema listing with
 * bracket-quoted names, a form for a report's metadata, its validation, and a SQL preview capped
 * at 100 rows. Definition builds the form model from stored metadata through
 * CreateDefinitionModel. DefinitionSave runs ValidateDefinition and, on errors, refills the
 * display-only fields and shows the form again; otherwise it converts the model with
 * CreateMetadata and saves it. Precalculation flags round-trip as the enum's string form, and
 * relation columns round-trip as a comma-joined string read back by SplitColumns. The two JSON
 * endpoints turn every exception into a 400 carrying its message, while the page actions run
 * inside DoCallExceptionWrapped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Mvc;
using UiRes = SybeNix.WebMvcApplication.Localization.WebUiRes;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.ViewModels;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Controllers;

public partial class WebReportDesignerController
{
    /// <summary>
    /// Returns the tables and columns of the chosen data source profile, each with a ready-to-paste
    /// bracket-quoted name for writing query SQL.
    /// </summary>
    [HttpGet("schema")]
    public IActionResult Schema(
        [FromQuery] string? report,
        [FromQuery] string? dataSourceProfileId,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        // EnsureCanDesignReports throws UnauthorizedAccessException, and the catch below turns
        // that into a 400 with the exception text, not a 403.
        try
        {
            EnsureCanDesignReports();
            // The returned item is not used; the call only resolves the report, and any exception
            // it raises ends up as the 400 below.
            storage.GetRequiredItem(report);
            // For schema "dbo", table "Order]s" and column "Id", this yields qualifiedName
            // "[dbo].[Order]]s]" and quotedName "[Id]".
            var tables = storage.GetSchema(dataSourceProfileId).Select(table => new
            {
                schema = table.Schema,
                name = table.Name,
                qualifiedName = QuoteTable(table.Schema, table.Name),
                columns = table.Columns.Select(column => new
                {
                    name = column.Name,
                    dataType = column.DataType,
                    quotedName = QuoteIdentifier(column.Name)
                }).ToArray()
            }).ToArray();
            return Json(new { tables });
        }
        catch (Exception exception)
        {
            return BadRequest(new { message = exception.Message });
        }
    }

    /// <summary>
    /// A null or whitespace schema gives just the quoted name: (null, "Items") gives "[Items]",
    /// while ("dbo", "Items") gives "[dbo].[Items]".
    /// </summary>
    private static string QuoteTable(string? schema, string name)
    {
        return string.IsNullOrWhiteSpace(schema)
            ? QuoteIdentifier(name)
            : QuoteIdentifier(schema) + "." + QuoteIdentifier(name);
    }

    /// <summary>
    /// Bracket quoting doubles every closing bracket so that it stays part of the identifier, for
    /// example "a]b" becomes "[a]]b]"; opening brackets are left as they are.
    /// </summary>
    private static string QuoteIdentifier(string value)
    {
        return "[" + value.Replace("]", "]]", StringComparison.Ordinal) + "]";
    }

    /// <summary>
    /// The checks are written out here rather than done through EnsureCanDesignReports, so that a
    /// missing project, a missing user or a missing right each get their own result.
    /// </summary>
    [HttpGet("definition")]
    public IActionResult Definition(
        [FromQuery] string? report,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!ProjectReportDesignerContext.CanDesignReports(project, user)) return HttpForbiddenResult();

            // A null token becomes an empty string before the lookup.
            var item = storage.GetRequiredItem(report ?? string.Empty);
            // Only project reports carry editable metadata; any other item is answered with
            // forbidden.
            if (!item.IsProjectReport) return HttpForbiddenResult();

            return View(
                "~/Areas/ReportDesigner/Views/WebReportDesigner/Definition.cshtml",
                CreateDefinitionModel(storage, item, project.Name));
        });
    }

    /// <summary>
    /// The same project, user and permission checks as the GET, because the POST can be sent on its
    /// own; the report token comes from the posted model.
    /// </summary>
    [HttpPost("definition")]
    [ValidateAntiForgeryToken]
    public IActionResult DefinitionSave(
        ReportDesignerDefinitionViewModel model,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!ProjectReportDesignerContext.CanDesignReports(project, user)) return HttpForbiddenResult();

            var item = storage.GetRequiredItem(model.Report);
            if (!item.IsProjectReport) return HttpForbiddenResult();

            // Adds its errors to ModelState on top of any model-binding errors, so the check below
            // covers both.
            ValidateDefinition(model);
            if (!ModelState.IsValid)
            {
                // Project name, report name, category and the data source list are not form input,
                // so they are rebuilt from storage; the posted values for everything else are
                // shown again unchanged.
                var current = CreateDefinitionModel(storage, item, project.Name);
                model.ProjectName = project.Name;
                model.ReportName = item.DisplayName;
                model.Category = item.Category;
                model.DataSources = current.DataSources;
                return View("~/Areas/ReportDesigner/Views/WebReportDesigner/Definition.cshtml", model);
            }

            // Saving is followed by a redirect to the GET page with saved=true in the query
            // string, so reloading the page does not post again.
            storage.SaveMetadata(model.Report, CreateMetadata(model));
            return RedirectToAction(nameof(Definition), new { report = model.Report, saved = true });
        });
    }

    /// <summary>
    /// Runs posted SQL against the chosen profile. Access problems return 404 or 403 here, and
    /// everything else that fails returns a 400 with the message.
    /// </summary>
    [HttpPost("query-preview")]
    [ValidateAntiForgeryToken]
    public IActionResult QueryPreview(
        [FromForm] ReportDesignerQueryPreviewRequest request,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        try
        {
            var project = this.GetCurrentProject();
            if (project == null) return NotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null || !ProjectReportDesignerContext.CanDesignReports(project, user)) return HttpForbiddenResult();
            storage.GetRequiredItem(request.Report);
            // Blank SQL is rejected before anything is run.
            if (string.IsNullOrWhiteSpace(request.Sql)) return BadRequest(new { message = UiRes.UiReportQuerySqlRequired_Manual });

            var table = storage.ExecuteQuery(request.Report, request.DataSourceProfileId, request.Sql);
            // Only the first 100 rows are formatted, cell by cell in column order, so each row
            // array lines up with the columns array; a result of 250 rows sends 100 rows with
            // truncated true and totalRowCount 250.
            var rows = table.Rows.Cast<DataRow>().Take(100)
                .Select(row => table.Columns.Cast<DataColumn>().Select(column => FormatPreviewValue(row[column]))
                    .ToArray()).ToArray();
            return Json(new
            {
                columns = table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray(),
                rows,
                truncated = table.Rows.Count > 100,
                totalRowCount = table.Rows.Count
            });
        }
        catch (Exception exception)
        {
            return BadRequest(new { message = exception.Message });
        }
    }

    /// <summary>
    /// Builds the form model from the stored metadata of item.Token together with the data source
    /// profiles listed as available.
    /// </summary>
    private static ReportDesignerDefinitionViewModel CreateDefinitionModel(
        ProjectReportDesignerStorage storage,
        ProjectReportDesignerItem item,
        string projectName)
    {
        var metadata = storage.GetMetadata(item.Token);
        // A stored value that does not parse falls back to Standard.
        var preCalculationAreas = ParsePreCalculationAreas(metadata.PreCalculationAreas);
        var dataSources = ReportDataSourceProfileStore.GetProfiles(true).Select(x => new ReportDesignerDataSourceViewModel
        {
            Id = x.Id,
            Name = x.Name,
            Provider = x.Provider
        }).ToList();
        // If the saved profile id is not among the available profiles, it is still appended,
        // marked IsAvailable false, so the form can show the current choice. Its name and provider
        // come from GetProfile when that finds it; otherwise the raw id and an empty provider are
        // used.
        if (!string.IsNullOrWhiteSpace(metadata.DataSourceProfileId) &&
            dataSources.All(x => !string.Equals(x.Id, metadata.DataSourceProfileId, StringComparison.Ordinal)))
        {
            var unavailableProfile = ReportDataSourceProfileStore.GetProfile(metadata.DataSourceProfileId);
            dataSources.Add(new ReportDesignerDataSourceViewModel
            {
                Id = metadata.DataSourceProfileId,
                Name = unavailableProfile?.Name ?? metadata.DataSourceProfileId,
                Provider = unavailableProfile?.Provider ?? string.Empty,
                IsAvailable = false
            });
        }

        // Relation column lists are shown as ", "-joined text; on save, SplitColumns parses the
        // edited text back into lists.
        return new ReportDesignerDefinitionViewModel
        {
            Report = item.Token,
            ProjectName = projectName,
            ReportName = item.DisplayName,
            Category = item.Category,
            DataSourceProfileId = metadata.DataSourceProfileId,
            DataSources = dataSources,
            ShowReportParametersInputUI = metadata.ShowReportParametersInputUI,
            PrecalculateQuantities = preCalculationAreas.HasFlag(PreCalculationAreas.LinkedQuantities),
            PrecalculateHierarchyPath = preCalculationAreas.HasFlag(PreCalculationAreas.LinkedHierarchyPath),
            PrecalculateItems = preCalculationAreas.HasFlag(PreCalculationAreas.DataQuery),
            PrecalculateQuickTestCases = preCalculationAreas.HasFlag(PreCalculationAreas.BindQuickTestCases),
            Permissions = CreatePermissionsModel(metadata.Permissions),
            Queries = metadata.Queries
                .Select(x => new ReportDesignerQueryViewModel
                {
                    Name = x.Name,
                    Sql = x.Sql
                })
                .ToList(),
            Relations = metadata.Relations
                .Select(x => new ReportDesignerRelationViewModel
                {
                    Name = x.Name,
                    ParentQueryName = x.ParentQueryName,
                    ChildQueryName = x.ChildQueryName,
                    ParentColumnNames = string.Join(", ", x.ParentColumnNames),
                    ChildColumnNames = string.Join(", ", x.ChildColumnNames)
                })
                .ToList()
        };
    }

    /// <summary>
    /// Turns the posted form back into stored metadata. Query names and SQL are copied as posted;
    /// the trimming in ValidateDefinition applies only to its checks.
    /// </summary>
    private static ProjectReportDesignerMetadata CreateMetadata(ReportDesignerDefinitionViewModel model)
    {
        // Starts from Standard and ORs in each checked area, so unchecking boxes never removes the
        // Standard bits.
        var preCalculationAreas = PreCalculationAreas.Standard;
        if (model.PrecalculateQuantities) preCalculationAreas |= PreCalculationAreas.LinkedQuantities;
        if (model.PrecalculateHierarchyPath) preCalculationAreas |= PreCalculationAreas.LinkedHierarchyPath;
        if (model.PrecalculateItems) preCalculationAreas |= PreCalculationAreas.DataQuery;
        if (model.PrecalculateQuickTestCases) preCalculationAreas |= PreCalculationAreas.BindQuickTestCases;

        return new ProjectReportDesignerMetadata
        {
            DataSourceProfileId = model.DataSourceProfileId ?? string.Empty,
            ShowReportParametersInputUI = model.ShowReportParametersInputUI,
            PreCalculationAreas = preCalculationAreas.ToString(),
            Permissions = new ProjectReportDesignerPermissions
            {
                AllowEveryone = model.Permissions.AllowEveryone,
                CanRoleAdministrator = model.Permissions.CanRoleAdministrator,
                CanRoleProjectManager = model.Permissions.CanRoleProjectManager,
                CanRoleReqManager = model.Permissions.CanRoleReqManager,
                CanRoleTestManager = model.Permissions.CanRoleTestManager,
                CanRoleTester = model.Permissions.CanRoleTester,
                NeedDirectPermissions = model.Permissions.NeedDirectPermissions
            },
            Queries = model.Queries.Select(x => new ProjectReportDesignerQuery
            {
                Name = x.Name,
                Sql = x.Sql
            }).ToList(),
            Relations = model.Relations.Select(x => new ProjectReportDesignerRelation
            {
                Name = x.Name,
                ParentQueryName = x.ParentQueryName,
                ChildQueryName = x.ChildQueryName,
                ParentColumnNames = SplitColumns(x.ParentColumnNames),
                ChildColumnNames = SplitColumns(x.ChildColumnNames)
            }).ToList()
        };
    }

    /// <summary>
    /// A field-by-field copy. The reverse mapping is written inline in CreateMetadata, so a new
    /// permission flag has to be added in both places.
    /// </summary>
    private static ReportDesignerPermissionsViewModel CreatePermissionsModel(ProjectReportDesignerPermissions permissions)
    {
        return new ReportDesignerPermissionsViewModel
        {
            AllowEveryone = permissions.AllowEveryone,
            CanRoleAdministrator = permissions.CanRoleAdministrator,
            CanRoleProjectManager = permissions.CanRoleProjectManager,
            CanRoleReqManager = permissions.CanRoleReqManager,
            CanRoleTestManager = permissions.CanRoleTestManager,
            CanRoleTester = permissions.CanRoleTester,
            NeedDirectPermissions = permissions.NeedDirectPermissions
        };
    }

    /// <summary>
    /// Records problems as ModelState errors instead of throwing; DefinitionSave decides what to do
    /// from ModelState.IsValid.
    /// </summary>
    private void ValidateDefinition(ReportDesignerDefinitionViewModel model)
    {
        // An empty profile id is allowed, but a non-empty one must be among the currently
        // available profiles. An unavailable profile kept by CreateDefinitionModel therefore fails
        // here until another one is chosen.
        if (!string.IsNullOrWhiteSpace(model.DataSourceProfileId) &&
            ReportDataSourceProfileStore.GetProfiles(true).All(x =>
                !string.Equals(x.Id, model.DataSourceProfileId, StringComparison.Ordinal)))
        {
            ModelState.AddModelError(nameof(model.DataSourceProfileId), UiRes.UiReportDataSourceUnavailable_Manual);
        }

        // Query names are trimmed and blanks dropped, so a count below Queries.Count means some
        // name was blank.
        var queryNames = model.Queries.Select(x => (x.Name ?? string.Empty).Trim()).Where(x => x.Length > 0).ToArray();
        // The duplicate check ignores case and surrounding spaces: "Orders" and " orders" collide.
        if (queryNames.Length != model.Queries.Count ||
            queryNames.Distinct(StringComparer.OrdinalIgnoreCase).Count() != queryNames.Length)
        {
            ModelState.AddModelError(string.Empty, UiRes.UiReportQueryNamesUnique_Manual);
        }

        if (model.Queries.Any(x => string.IsNullOrWhiteSpace(x.Sql)))
        {
            ModelState.AddModelError(string.Empty, UiRes.UiReportEveryQueryNeedsSql_Manual);
        }

        // At least one role or AllowEveryone must be set; NeedDirectPermissions on its own does
        // not count.
        if (!model.Permissions.AllowEveryone &&
            !model.Permissions.CanRoleAdministrator &&
            !model.Permissions.CanRoleProjectManager &&
            !model.Permissions.CanRoleReqManager &&
            !model.Permissions.CanRoleTestManager &&
            !model.Permissions.CanRoleTester)
        {
            ModelState.AddModelError(string.Empty, UiRes.UiReportSelectAtLeastOneRole_Manual);
        }

        // Each relation needs a name, parent and child query names that match a trimmed query name
        // ignoring case, and at least one parent column, with equal parent and child column counts
        // after SplitColumns removes duplicates (so "Id, id" counts as one column).
        foreach (var relation in model.Relations)
        {
            var parentColumns = SplitColumns(relation.ParentColumnNames);
            var childColumns = SplitColumns(relation.ChildColumnNames);
            if (string.IsNullOrWhiteSpace(relation.Name) ||
                !queryNames.Contains(relation.ParentQueryName, StringComparer.OrdinalIgnoreCase) ||
                !queryNames.Contains(relation.ChildQueryName, StringComparer.OrdinalIgnoreCase) ||
                parentColumns.Count == 0 ||
                parentColumns.Count != childColumns.Count)
            {
                ModelState.AddModelError(string.Empty, UiRes.UiReportRelationsInvalid_Manual);
                // Stops at the first invalid relation, so at most one relation error is added.
                return;
            }
        }
    }

    /// <summary>
    /// Parses case-insensitively; a null, empty or unknown value yields Standard.
    /// </summary>
    private static PreCalculationAreas ParsePreCalculationAreas(string value)
    {
        return Enum.TryParse<PreCalculationAreas>(value, true, out var result)
            ? result
            : PreCalculationAreas.Standard;
    }

    /// <summary>
    /// Splits on commas and semicolons, trims, drops empty entries and removes duplicates ignoring
    /// case, keeping the first spelling. For example, "Id; ProjectId, id" gives ["Id",
    /// "ProjectId"].
    /// </summary>
    private static List<string> SplitColumns(string value)
    {
        return value
            .Split([',', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>Erzeugt den Anzeigetext einer Vorschauzelle.</summary>
    /// <param name="value">Roher Datenbankwert.</param>
    /// <returns>Lokale Zeichenfolgenrepräsentation; <see cref="DBNull"/> ergibt <see langword="null"/>.</returns>
    private static string? FormatPreviewValue(object value)
    {
        // Numbers and dates therefore follow the request culture, so 1234.5 becomes "1234,5" under
        // de-DE; the JSON carries text rather than typed values.
        return value is DBNull ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
    }
}
