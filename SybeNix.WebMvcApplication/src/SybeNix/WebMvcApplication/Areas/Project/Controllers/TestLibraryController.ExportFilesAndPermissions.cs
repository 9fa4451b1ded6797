using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Spreadsheet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Localization;
using TestCase = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase;
using TestUnit = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

    /// <summary>
    /// Bietet den experimentellen Testbibliotheks-Bereich des Projektarbeitsbereichs an.
    /// </summary>
    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        /// <summary>
        /// Prüft, ob ein Kette-Element innerhalb der Bibliothek für den Benutzer sichtbar ist.
        /// </summary>
        /// <param name="project">Das aktuelle Projekt.</param>
        /// <param name="user">Der aktuelle Benutzer.</param>
        /// <param name="item">Das Kette-Element.</param>
        /// <returns>True, wenn das Element sichtbar ist.</returns>
        private static bool CanViewChainElement(Runtime.Code.BusinessLogic.Projects.Project project, User user,
            IChainElement item)
        {
            // Only test cases, requirement chapters and planned test cases are checked against
            // their tree controller. Every other chain element kind counts as visible.
            return (item as TestCase) != null
                ? new TestCaseTreeController(project, user).CanViewTestCase((TestCase)item)
                : item is Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter
                    ? new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(project, user).CanViewChapter((Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter)item)
                    : item is PlannedTestCase
                        ? new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase((PlannedTestCase)item)
                        : true;
        }

        /// <summary>
        /// Erstellt den direkten Testbibliothekslink für einen Testfall.
        /// </summary>
        /// <param name="id">Die URL-ID des Testfalls.</param>
        /// <returns>Das JSON-Ergebnis mit oder ohne Link.</returns>
        [HttpGet("case/{id:int}/link")]
        [Produces("application/json")]
        public IActionResult CaseLink([FromRoute] int id)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                TestCase testCase = project.TestCaseManager.GetTestCaseByID(id);
                if (testCase == null) return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);

                // The visibility check runs after the lookup. A missing test case therefore yields
                // an error message, while a hidden one yields forbidden.
                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return HttpForbiddenResult();

                return Json(new { success = true, link = LinkingController.GenerateLink(testCase) });
            });
        }

        /// <summary>
        /// Erstellt den direkten Testbibliothekslink für eine Testeinheit.
        /// </summary>
        /// <param name="id">Die URL-ID der Testeinheit.</param>
        /// <returns>Das JSON-Ergebnis mit oder ohne Link.</returns>
        [HttpGet("unit/{id:int}/link")]
        [Produces("application/json")]
        public IActionResult UnitLink([FromRoute] int id)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                TestUnit unit = project.TestUnitManager.GetTestUnitByID(id);
                if (unit == null) return JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);

                // A hidden test unit yields the JSON forbidden result, and the link is only built
                // after this check passes.
                if (!new TestUnitTreeController(project, user).CanViewTestUnit(unit)) return JsonForbidden();

                return Json(new
                {
                    success = true,
                    link = Url.Action(
                               nameof(Unit),
                               null,
                               new { id = unit.ID },
                               Request.Scheme)
                           ?? Url.Content($"~/project/test-library/unit/{unit.ID}")
                });
            });
        }

        /// <summary>
        /// Erstellt einen textbasierten CSV-Export der aktuellen Testbibliothekstabelle.
        /// </summary>
        /// <param name="table">Die zu exportierende Datentabelle.</param>
        /// <returns>Die binären UTF-8-Exportdateidaten mit BOM.</returns>
        private static byte[] CreateTestLibraryExportCsv(DataTable table)
        {
            StringBuilder builder = new StringBuilder();

            // The header row uses each column's Caption rather than its ColumnName, so the CSV
            // shows the same labels as the grid.
            CsvExportHelper.AppendRow(
                builder,
                table.Columns.Cast<DataColumn>()
                    .Select(column => column.Caption)
                    .ToArray());

            foreach (DataRow row in table.Rows)
            {
                CsvExportHelper.AppendRow(
                    builder,
                    table.Columns.Cast<DataColumn>()
                        .Select(column => ConvertExportValue(row[column]))
                        .ToArray());
            }

            // The BOM lets spreadsheet programs detect UTF-8 when opening the CSV directly.
            return CsvExportHelper.ToUtf8WithBom(builder.ToString());
        }

        /// <summary>
        /// Erstellt einen modernen XLSX-Export der aktuellen Testbibliothekstabelle.
        /// </summary>
        /// <param name="table">Die zu exportierende Datentabelle.</param>
        /// <returns>Die binären XLSX-Exportdateidaten.</returns>
        private static byte[] CreateTestLibraryExportExcel(DataTable table)
        {
            using (Workbook workbook = CreateTestLibraryExportWorkbook(table))
            using (MemoryStream stream = new MemoryStream())
            {
                workbook.SaveDocument(stream, DocumentFormat.Xlsx);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Erstellt einen XLS-Export der aktuellen Testbibliothekstabelle.
        /// </summary>
        /// <param name="table">Die zu exportierende Datentabelle.</param>
        /// <returns>Die binären XLS-Exportdateidaten.</returns>
        /// <remarks>
        /// XLS ist strenger als XLSX in Bezug auf Spaltenbreiten und Zellinhalte. Die Aktion
        /// kappt lange Strings nur für diesen Legacy-Export auf Excels maximale Stringlänge.
        /// </remarks>
        private static byte[] CreateTestLibraryExportLegacyExcel(DataTable table)
        {
            // Truncation has to run before the workbook is built, because Import copies the table
            // values into cells as they are at that moment.
            PrepareTestLibraryLegacyExcelValues(table);

            using (Workbook workbook = CreateTestLibraryExportWorkbook(table))
            using (MemoryStream stream = new MemoryStream())
            {
                workbook.SaveDocument(stream, DocumentFormat.Xls);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Kappt überlange Textwerte in der Exporttabelle auf Excels Legacy-Stringlänge.
        /// </summary>
        /// <param name="table">Die zu exportierende Datentabelle.</param>
        /// <remarks>
        /// Die Aktion verändert nur die interne Tabelle des XLS-Exports. Der Benutzer erhält
        /// dadurch eine Datei, die von DevExpress zuverlässig als echtes XLS-Dokument gespeichert
        /// werden kann, ohne sein sichtbares Grid zu verändern.
        /// </remarks>
        private static void PrepareTestLibraryLegacyExcelValues(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    string value = row[column] as string;
                    // 32767 is Excel's maximum number of characters per cell. Non-string values
                    // and strings at or under the limit are left untouched. The table is changed
                    // in place, so the caller must not reuse it for another export format
                    // afterwards.
                    if (value == null || value.Length <= 32767) continue;

                    row[column] = SybeNixStringHelper.MakeMaxLength(value, 32767);
                }
            }
        }

        /// <summary>
        /// Erstellt einen maschinenlesbaren XML-Export der aktuellen Testbibliothekstabelle.
        /// </summary>
        /// <param name="table">Die zu exportierende Datentabelle.</param>
        /// <returns>Die binären XML-Exportdateidaten.</returns>
        /// <remarks>
        /// XML ist für Re-Import und technische Weiterverarbeitung gedacht. Deshalb verwendet
        /// die Aktion den denormalisierten DataTable-Export, statt eine lesefreundliche Browser-
        /// Darstellung zu erzeugen.
        /// </remarks>
        private static byte[] CreateTestLibraryExportXml(DataTable table)
        {
            // The XML comes from the DataTable exporter unchanged, so column names, not captions,
            // decide the element structure.
            return Encoding.UTF8.GetBytes(DataTableXmlExporterImporter.ExportDataTableToXml(table));
        }

        /// <summary>
        /// Erstellt ein DevExpress-Workbook mit einer standardisierten Exporttabellenansicht.
        /// </summary>
        /// <param name="table">Die zu exportierende Datentabelle.</param>
        /// <returns>Das erstellte Workbook.</returns>
        private static Workbook CreateTestLibraryExportWorkbook(DataTable table)
        {
            Workbook workbook = new Workbook();
            Worksheet worksheet = workbook.Worksheets[0];
            worksheet.Name = CreateWorksheetName(table.TableName);
            // The true argument writes the column names as row 0, so data starts at row 1.
            // BeautifyTestLibraryExportWorksheet relies on this layout.
            worksheet.Import(table, true, 0, 0);
            BeautifyTestLibraryExportWorksheet(worksheet);
            return workbook;
        }

        /// <summary>
        /// Erstellt einen gültigen Excel-Blattnamen aus dem Tabellennamen.
        /// </summary>
        /// <param name="value">Der Tabellenname.</param>
        /// <returns>Der bereinigte Blattname.</returns>
        private static string CreateWorksheetName(string value)
        {
            string fallback = WebUiRes.UiTestCases_C69B7AD7;
            string name = string.IsNullOrWhiteSpace(value)
                              ? fallback
                              : value.Trim();
            // These are the characters Excel rejects in sheet names. Control characters are
            // handled separately in the loop.
            HashSet<char> invalidCharacters = new HashSet<char>(new[] { ':', '\\', '/', '?', '*', '[', ']' });
            StringBuilder builder = new StringBuilder(name);

            for (int i = 0; i < builder.Length; i++)
            {
                if (invalidCharacters.Contains(builder[i]) || char.IsControl(builder[i]))
                {
                    builder[i] = '-';
                }
            }

            // Invalid characters were replaced with '-' above, so trimming dashes as well as
            // spaces removes leftovers at the edges. For example "[Cases]" becomes "-Cases-" and
            // then "Cases". A name made only of such characters trims to empty and gets the
            // fallback.
            string result = builder.ToString().Trim(' ', '-');
            if (string.IsNullOrWhiteSpace(result))
            {
                result = fallback;
            }

            // Excel limits worksheet names to 31 characters. The cut runs after trimming and the
            // fallback check, so the result is never empty, though a cut can leave a trailing
            // space or dash.
            return result.Length > 31
                       ? result.Substring(0, 31)
                       : result;
        }

        /// <summary>
        /// Formatiert das erzeugte Export-Tabellenblatt.
        /// </summary>
        /// <param name="sheet">Das zu formatierende Tabellenblatt.</param>
        /// <remarks>
        /// Der Export soll ohne Assistent direkt lesbar sein. Die Kopfzeile wird daher fett
        /// hervorgehoben, Zellen umbrechen Text und Spalten/Zeilen bekommen eine passende
        /// Größe.
        /// </remarks>
        private static void BeautifyTestLibraryExportWorksheet(Worksheet sheet)
        {
            CellRange usedRange = sheet.GetUsedRange();
            // An empty used range means there is nothing to format. The loops below assume at
            // least a header cell exists.
            if (usedRange == null || usedRange.RowCount <= 0 || usedRange.ColumnCount <= 0) return;

            int lastColumn = usedRange.RightColumnIndex;
            int lastRow = usedRange.BottomRowIndex;

            for (int columnIndex = 0; columnIndex <= lastColumn; columnIndex++)
            {
                sheet.Cells[0, columnIndex].Font.Bold = true;
            }

            // Row 0 is the header and is only set to bold. Wrapping and top-left alignment start
            // at the first data row.
            for (int rowIndex = 1; rowIndex <= lastRow; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex <= lastColumn; columnIndex++)
                {
                    Cell cell = sheet.Cells[rowIndex, columnIndex];
                    cell.Alignment.WrapText = true;
                    cell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                    cell.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                }
            }

            // Autofit runs after WrapText is set, so row heights are computed for the wrapped text
            // rather than for single-line text.
            sheet.Columns.AutoFit(0, lastColumn);
            sheet.Rows.AutoFit(0, lastRow);
        }

        /// <summary>
        /// Bereitet einen Dateinamen für den Download auf.
        /// </summary>
        /// <param name="fileName">Der Dateiname ohne oder mit Dateierweiterung.</param>
        /// <returns>Ein gültiger Dateiname.</returns>
        private static string MakeUnicodeDownloadFileName(string fileName)
        {
            // Null, empty or whitespace-only input never reaches the sanitizing loop and always
            // yields "download".
            if (string.IsNullOrWhiteSpace(fileName)) return "download";

            // The set of invalid characters comes from the host OS, so which characters get
            // replaced can differ between platforms.
            HashSet<char> invalidChars = Path.GetInvalidFileNameChars().ToHashSet();
            StringBuilder sb = new StringBuilder(fileName.Trim());

            for (int i = 0; i < sb.Length; i++)
            {
                if (invalidChars.Contains(sb[i]) || char.IsControl(sb[i]))
                {
                    sb[i] = '-';
                }
            }

            string result = sb.ToString();

            // A single Replace pass can leave doubled dashes, so the loop repeats until none
            // remain. For example "a/b//c" becomes "a-b--c" and then "a-b-c".
            while (result.Contains("--", StringComparison.Ordinal))
            {
                result = result.Replace("--", "-", StringComparison.Ordinal);
            }

            // Trimming dots as well keeps the name from ending in a bare dot, such as "report."
            // becoming "report". If nothing is left, "download" is used instead.
            result = result.Trim(' ', '-', '.');

            return string.IsNullOrWhiteSpace(result)
                       ? "download"
                       : result;
        }

        /// <summary>
        /// Konvertiert einen Zellwert in einen gut lesbaren Text.
        /// </summary>
        /// <param name="value">Der Zellwert.</param>
        /// <returns>Der Text.</returns>
        private static string ConvertExportValue(object value)
        {
            // Convert.ToString can return null for some values, so the coalesce guarantees that a
            // field is never null.
            return (value == null) || (value == System.DBNull.Value)
                       ? string.Empty
                       : Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        /// <summary>
        /// Lädt die Mitglieder der Benutzergruppe einer Berechtigung aus der Rechteverwaltung der Testbibliothek.
        /// </summary>
        /// <param name="request">Suchkriterien der Berechtigung.</param>
        /// <returns>Das JSON-Ergebnis mit den Gruppenmitgliedern.</returns>
        [HttpPost("permission/members")]
        [Produces("application/json")]
        public IActionResult LoadPermissionMembers([FromBody] PermissionMembersRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                // The ids must be positive. A missing body or a non-positive id is reported as
                // "permission not found" before any lookup runs.
                if (request == null || request.Id <= 0 || request.PermissionId <= 0)
                    return JsonError(WebUiRes.UiThePermissionWasNotFound_7771E9BA);

                // An item that does not exist, an item the user cannot see, and an unknown
                // ItemKind all return the same forbidden response.
                IPermittableObject item = GetPermittableTestLibraryItem(project, user, request.ItemKind, request.Id);
                if (item == null) return JsonForbidden();

                // The order matters. Visibility is checked first, then the right to edit
                // permissions, and only then is the permission loaded.
                if (!new PermissionUserActionsController(project, user).CanEditPermissions(item)) return JsonForbidden();

                ObjectPermission permission = project.ObjectPermissionManager.GetObjectPermissionByID(request.PermissionId);
                // The permission must belong to this item. A valid permission id from another
                // object is rejected as forbidden.
                if (permission == null || !ProjectObjectPermissionService.CanUsePermissionForTarget(item, permission)) return JsonForbidden();

                UserGroup userGroup = permission.UserGroup;
                if (userGroup == null) return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);

                return Json(new
                {
                    success = true,
                    groupName = userGroup.Name ?? string.Empty,
                    members = userGroup.Users
                        .OrderBy(x => x.UICategoryName)
                        .ThenBy(x => x.NameIntelli)
                        .Select(x => x.ToGroupMemberInListViewModel(user.ID))
                        .ToList()
                });
            });
        }

        /// <summary>
        /// Speichert eine Benutzer-/Gruppenberechtigung in der Rechteverwaltung der Testbibliothek.
        /// </summary>
        /// <param name="request">Daten der Berechtigung.</param>
        /// <returns>Das JSON-Ergebnis mit Berechtigung.</returns>
        [HttpPost("permission/save")]
        [Produces("application/json")]
        public IActionResult SavePermission([FromBody] TestLibraryPermissionSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                // Only the item id is validated here. PermissionId, UserGroupId and the allowed
                // rights are passed on unchecked, and the service decides about them.
                if (request == null || request.Id <= 0)
                    return JsonError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410);

                // Visibility, permission rights and duplicate groups are checked inside the
                // service, and failures come back as result codes.
                ProjectObjectPermissionMutationResult result = new ProjectObjectPermissionService()
                                                                .Save(
                                                                      project,
                                                                      user,
                                                                      request.ItemKind,
                                                                      request.Id,
                                                                      request.PermissionId,
                                                                      request.UserGroupId,
                                                                      request.AllowedPermissions,
                                                                      request.Entail);

                if (!result.IsSuccess)
                {
                    return ProjectObjectPermissionError(
                                                        result.Code,
                                                        WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410);
                }

                // The response carries the item's full, freshly read permission list, not just the
                // saved entry.
                return CreatePermissionsJson(project, user, result.Target);
            });
        }

        /// <summary>
        /// Löscht eine Berechtigung einer Gruppe aus der Testbibliothek.
        /// </summary>
        /// <param name="request">Suchkriterien der Berechtigung.</param>
        /// <returns>Das JSON-Ergebnis mit aktualisierten Berechtigungen.</returns>
        [HttpPost("permission/delete")]
        [Produces("application/json")]
        public IActionResult DeletePermission([FromBody] TestLibraryPermissionDeleteRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                // Both the item id and the permission id must be positive. Otherwise no deletion
                // is attempted.
                if (request == null || request.Id <= 0 || request.PermissionId <= 0)
                    return JsonError(WebUiRes.UiThePermissionWasNotFound_7771E9BA);

                // The service refuses to delete inherited permissions, and that outcome is mapped
                // to forbidden below.
                ProjectObjectPermissionMutationResult result = new ProjectObjectPermissionService()
                                                                .Delete(
                                                                        project,
                                                                        user,
                                                                        request.ItemKind,
                                                                        request.Id,
                                                                        request.PermissionId);

                if (!result.IsSuccess)
                {
                    return ProjectObjectPermissionError(
                                                        result.Code,
                                                        WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410);
                }

                return CreatePermissionsJson(project, user, result.Target);
            });
        }

        /// <summary>
        /// Übersetzt einen projektweiten Berechtigungsfehlercode in einen JSON-Response.
        /// </summary>
        private IActionResult ProjectObjectPermissionError(ProjectObjectPermissionCode code, string itemNotFound)
        {
            // Access-related codes all map to the same forbidden response. Codes that are not
            // listed, including any added later, fall back to "permission not found".
            switch (code)
            {
                case ProjectObjectPermissionCode.Denied:
                case ProjectObjectPermissionCode.PermissionTargetMismatch:
                case ProjectObjectPermissionCode.InheritedDeleteNotAllowed:
                    return JsonForbidden();
                case ProjectObjectPermissionCode.TargetNotFound:
                    // The caller supplies this text so that each action can report its own kind of
                    // missing item.
                    return JsonError(itemNotFound);
                case ProjectObjectPermissionCode.GroupNotFound:
                    return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
                case ProjectObjectPermissionCode.DuplicateGroup:
                    return JsonError(WebUiRes.UiAPermissionForThisUserGroupAlreadyExists_AC9A45ED);
                default:
                    return JsonError(WebUiRes.UiThePermissionWasNotFound_7771E9BA);
            }
        }

        /// <summary>
        /// Prüft, ob der Benutzer die Stammdaten eines Bibliotheksobjekts bearbeiten darf.
        /// </summary>
        private static bool CanEditBasics(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            DBObjectBase item)
        {
            // Test units and test cases use the basics service rules. Any other object may be
            // edited when user management is disabled, when the user is an administrator or API
            // user, or when the user holds write permission on it.
            return (item as TestUnit) != null
                       ? TestLibraryBasicsService.CanUpdate(project, user, (TestUnit)item)
                       : (item as TestCase) != null
                           ? TestLibraryBasicsService.CanUpdate(project, user, (TestCase)item)
                           : project.Settings.IsUserManagementDisabled ||
                             user.HasRole(UserRole.Administrator, UserRole.ApiUser) ||
                             project.ObjectPermissionManager.HasUserPermissionOnObject(
                                                                                       user,
                                                                                       item,
                                                                                       AllowedObjectPermissions.Write);
        }

        /// <summary>
        /// Lädt ein Bibliotheksobjekt per Art und ID und prüft die Sichtbarkeit für den Benutzer.
        /// </summary>
        /// <param name="project">Das aktuelle Projekt.</param>
        /// <param name="user">Der aktuelle Benutzer.</param>
        /// <param name="itemKind">Typ des Bibliotheksobjekts.</param>
        /// <param name="id">ID des Bibliotheksobjekts.</param>
        /// <returns>Das gefundene Objekt oder null.</returns>
        private static IPermittableObject GetPermittableTestLibraryItem(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string itemKind,
            int id)
        {
            // ItemKind is compared ignoring case, so "Unit" and "UNIT" both match. Null or any
            // other value yields null.
            if (string.Equals(itemKind, "unit", StringComparison.OrdinalIgnoreCase))
            {
                TestUnit unit = project.TestUnitManager.GetTestUnitByID(id);
                if (unit == null) return null;
                // Hidden items are returned as null, just like missing ones, so callers cannot
                // tell the two cases apart.
                if (!new TestUnitTreeController(project, user).CanViewTestUnit(unit)) return null;

                return unit;
            }

            if (string.Equals(itemKind, "case", StringComparison.OrdinalIgnoreCase))
            {
                TestCase testCase = project.TestCaseManager.GetTestCaseByID(id);
                if (testCase == null) return null;
                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return null;

                return testCase;
            }

            return null;
        }

        /// <summary>
        /// Erstellt ein lesbares JSON-Ergebnis mit ausgelesenen Berechtigungen.
        /// </summary>
        /// <param name="project">Das aktuelle Projekt.</param>
        /// <param name="user">Der aktuell angemeldete Benutzer.</param>
        /// <param name="item">Das Objekt, dessen Berechtigungen gelesen werden sollen.</param>
        /// <returns>Das JSON-Ergebnis.</returns>
        private IActionResult CreatePermissionsJson(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            IPermittableObject item,
            int? addedCount = null,
            int? skippedCount = null,
            int? removedCount = null,
            string message = null)
        {
            // The counts and the message are serialized as null unless the caller passes them. The
            // save and delete actions never pass them.
            return Json(new
            {
                success = true,
                permissions = new TestLibraryDetailViewModelHelper(project, user)
                    .CreatePermissionModels(item),
                addedCount,
                skippedCount,
                removedCount,
                message
            });
        }
    }
}
