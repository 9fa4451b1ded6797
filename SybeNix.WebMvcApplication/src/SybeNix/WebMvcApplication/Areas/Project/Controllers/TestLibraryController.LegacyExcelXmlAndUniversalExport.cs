/*
 * Serves file downloads of the test library in four formats (CSV, XLS, XLSX and XML) at three
 * scopes: one test case, one test unit, or the whole project library. Every action resolves the
 * current project, then the user through that project's user manager, then the target item, and
 * checks view and export rights before building anything. Each action then builds a DataTable
 * through GenerateTestLibraryExportDataTable, which trims the columns to the requested ids, sets
 * captions and rewrites HTML text for the format, and hands that table to a format writer. The
 * shared column definition list drives which columns are available, which are selected, their
 * captions and which cells hold HTML.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.Spreadsheet;
using DevExtreme.AspNet.Mvc;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Search;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    #region using

    #endregion

    /// <summary>
    /// A test library controller.
    /// </summary>
    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        /// <summary>
        /// Exports a single test case as legacy XLS. The checks run in a fixed order: project, then
        /// user, then the case, then view rights in the tree, then export rights. Each failure
        /// returns its own result, and nothing is exported. The table is built with no test unit
        /// and only this case, in Xls mode, so HTML cells become plain text capped for Excel.
        /// </summary>
        [HttpGet("case/{id:int}/export/xls")]
        public IActionResult CaseExportLegacyExcel([FromRoute]int id,[FromQuery]string[] columns = null)
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                // The user is looked up through the project's own user manager, which is why the
                // project check has to come first.
                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }
                var testCase = project.TestCaseManager.GetTestCaseByID(id);
                if(testCase == null)
                {
                    return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                }
                // Visibility in the test case tree is checked before the export right, so a case
                // the user cannot see is refused even when exporting is allowed.
                var treeController = new TestCaseTreeController(project, user);
                if (!treeController.CanViewTestCase(testCase))
                {
                    return HttpForbiddenResult();
                }

                var utc = new TestCaseUserActionsController(project, user);
                if (!utc.CanExportTestCasesToExcel(testCase))
                {
                    return HttpForbiddenResult();
                }

                var dt = GenerateTestLibraryExportDataTable(project, null, testCase, columns, TestLibraryUniversalExportMode.Xls);

                // The localized word for a test case is lower-cased in the current UI culture and
                // its spaces become hyphens, so a caption of "Test Case" yields "test-case". That
                // word is passed with the case title and the extension.
                string downloadFileName = MakeLocalizedDownloadFileName(testCase.TitleIntelligent,
                    WebUiRes.UiTestCase_926CE325.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "xls");
                return File(CreateTestLibraryExportLegacyExcel(dt),
                    TestLibraryLegacyExcelExportContentType, downloadFileName);
            });
        }

        /// <summary>
        /// Uses the same checks in the same order as the legacy Excel action above, but runs in Xml
        /// mode, where HTML cell text is kept unchanged, and uses the XML writer and content type.
        /// </summary>
        [HttpGet("case/{id:int}/export/xml"),
         Produces("application/xml")]
        public IActionResult CaseExportXml([FromRoute]int id,[FromQuery]string[] columns = null)
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }
                var testCase = project.TestCaseManager.GetTestCaseByID(id);
                if(testCase == null)
                {
                    return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                }
                var treeController = new TestCaseTreeController(project, user);
                if (!treeController.CanViewTestCase(testCase))
                {
                    return HttpForbiddenResult();
                }

                var utc = new TestCaseUserActionsController(project, user);
                // The XML download is also gated by the Excel export right of the case, not by a
                // separate XML right.
                if (!utc.CanExportTestCasesToExcel(testCase))
                {
                    return HttpForbiddenResult();
                }

                var dt = GenerateTestLibraryExportDataTable(project, null, testCase, columns, TestLibraryUniversalExportMode.Xml);

                string downloadFileName = MakeLocalizedDownloadFileName(testCase.TitleIntelligent,
                    WebUiRes.UiTestCase_926CE325.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "xml");
                return File(CreateTestLibraryExportXml(dt),
                    TestLibraryXmlExportContentType, downloadFileName);
            });
        }


        /// <summary>
        /// Builds the column picker entries from the shared definition list, keeping its order.
        /// Attribute and quick-row columns are dropped when the project has those features off, and
        /// every remaining entry is marked as selected by default. Captions come from the same
        /// resource lookup used for the exported table headers.
        /// </summary>
        [NotNull]
        private static List<TestLibraryUniversalExportColumnOptionViewModel> CreateTestLibraryUniversalExportColumnOptions([NotNull] Runtime.Code.BusinessLogic.Projects.Project project)
        {
            return TestLibraryUniversalExportColumnDefinitions
                .Where(definition => IsTestLibraryUniversalExportColumnAvailable(project, definition))
                .Select(definition => new TestLibraryUniversalExportColumnOptionViewModel
                {
                    Id = definition.Id,
                    Text = GetTestLibraryUniversalExportColumnCaption(definition),
                    IsDefaultSelected = true
                })
                .ToList();
        }

        /// <summary>
        /// Both testUnit and testCase may be null: the case actions pass only a case, the unit
        /// actions only a unit, and the whole-library actions neither. The raw table from
        /// TestCaseExportController is then filtered and rewritten in place, and the same table
        /// object is returned.
        /// </summary>
        [NotNull]
        private static DataTable GenerateTestLibraryExportDataTable([NotNull] Runtime.Code.BusinessLogic.Projects.Project project, [CanBeNull] TestUnit testUnit, [CanBeNull] TestCase testCase, [CanBeNull] string[] columns, TestLibraryUniversalExportMode mode)
        {
            var testCaseExportController = new TestCaseExportController(project);
            DataTable dt = testCaseExportController.GenerateExportDataTable(testUnit, testCase);
            return PrepareTestLibraryUniversalExportDataTable(dt, columns, mode);
        }

        /// <summary>
        /// Keeps only the requested columns and gives them display captions, matching on the column
        /// names used in the given mode. An Attribute_ or Quick_ column is kept only when a
        /// requested definition is of that kind, and every column matched by none of the rules is
        /// removed. Example: columns "a,b" and "A" normalize to the ids a and b; if both match
        /// definitions, their mode-specific columns stay with resource captions.
        /// </summary>
        [NotNull]
        private static DataTable PrepareTestLibraryUniversalExportDataTable([NotNull] DataTable table, [CanBeNull] string[] columns, TestLibraryUniversalExportMode mode)
        {
            // With no column ids requested, all generated columns are kept. It skips the caption
            // changes but still applies the per-format text handling.
            HashSet<string> requestedColumnIds = NormalizeTestLibraryUniversalExportColumnIds(columns);
            if (requestedColumnIds.Count <= 0)
            {
                PrepareTestLibraryUniversalExportTextValues(table, mode);
                return table;
            }

            TestLibraryUniversalExportColumnDefinition[] requestedDefinitions = TestLibraryUniversalExportColumnDefinitions
                .Where(definition => requestedColumnIds.Contains(definition.Id))
                .ToArray();
            // Ids were given, but none matched a known definition; the table is then kept whole
            // rather than emptied.
            if (requestedDefinitions.Length == 0)
            {
                PrepareTestLibraryUniversalExportTextValues(table, mode);
                return table;
            }

            // Collects the data column names these definitions use in this mode. A definition
            // whose name for the mode is null or empty adds nothing. Names compare ordinally, so
            // their case must match the generated column names exactly.
            HashSet<string> requestedDataColumnNames = requestedDefinitions
                .Select(definition => definition.GetColumnName(mode))
                .Where(name => !string.IsNullOrEmpty(name))
                .ToHashSet(StringComparer.Ordinal);
            // One requested attributes or quick-rows definition keeps the whole family of prefixed
            // columns, because those columns are matched by prefix, not by a definition's column
            // name.
            bool hasRequestedAttributes = requestedDefinitions.Any(definition => definition.IsAttributes);
            bool hasRequestedQuickRows = requestedDefinitions.Any(definition => definition.IsQuickRows);
            List<DataColumn> columnsToRemove = [];
            foreach (DataColumn dataColumn in table.Columns)
            {
                // The prefix checks run before the name lookup. The caption drops the prefix, so
                // "Attribute_Priority" is headed "Priority", while ColumnName stays unchanged.
                if (hasRequestedAttributes && dataColumn.ColumnName.StartsWith("Attribute_", StringComparison.Ordinal))
                {
                    dataColumn.Caption = dataColumn.ColumnName["Attribute_".Length..];
                    continue;
                }

                if (hasRequestedQuickRows && dataColumn.ColumnName.StartsWith("Quick_", StringComparison.Ordinal))
                {
                    dataColumn.Caption = dataColumn.ColumnName["Quick_".Length..];
                    continue;
                }

                // Only Caption changes here. ColumnName stays as generated because
                // PrepareTestLibraryUniversalExportTextValues later finds definitions by column
                // name.
                if (requestedDataColumnNames.Contains(dataColumn.ColumnName) && TryGetTestLibraryUniversalExportColumnDefinition(dataColumn.ColumnName, mode, out TestLibraryUniversalExportColumnDefinition definition))
                {
                    dataColumn.Caption = GetTestLibraryUniversalExportColumnCaption(definition);
                    continue;
                }

                // Drops any column not matched above, including prefixed columns whose family was
                // not requested.
                columnsToRemove.Add(dataColumn);
            }

            // Removal waits until the loop ends because changing table.Columns while enumerating
            // it throws InvalidOperationException.
            foreach (DataColumn dataColumn in columnsToRemove)
            {
                table.Columns.Remove(dataColumn);
            }

            // Text handling runs after removal, so dropped columns are never converted.
            PrepareTestLibraryUniversalExportTextValues(table, mode);
            return table;
        }

        /// <summary>
        /// Accepts ids both as repeated query values and as comma-separated lists, trimming blanks
        /// and skipping empty pieces. Ids compare case-insensitively, so "a,b" plus "A" gives two
        /// ids. A null array, or one with only empty entries, gives an empty set, which the caller
        /// treats as all columns.
        /// </summary>
        [NotNull]
        private static HashSet<string> NormalizeTestLibraryUniversalExportColumnIds([CanBeNull] string[] columns)
        {
            HashSet<string> requestedColumnIds = new(StringComparer.OrdinalIgnoreCase);

            foreach (string element in columns ?? [])
            {
                string[] splitValues = element.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                foreach (string splitValue in splitValues)
                {
                    requestedColumnIds.Add(splitValue);
                }
            }

            return requestedColumnIds;
        }

        /// <summary>
        /// Walks every cell and rewrites only the cells in columns whose definition for this mode
        /// is flagged as HTML; all other cells keep their values. Each such value is turned into a
        /// string by ConvertExportValue before the per-format step.
        /// </summary>
        private static void PrepareTestLibraryUniversalExportTextValues([NotNull] DataTable table, TestLibraryUniversalExportMode mode)
        {
            foreach (DataRow dataRow in table.Rows)
            {
                foreach (DataColumn dataColumn in table.Columns)
                {
                    if (!TryGetTestLibraryUniversalExportColumnDefinition(dataColumn.ColumnName, mode, out TestLibraryUniversalExportColumnDefinition definition) ||
                        !definition.IsHtmlColumn)
                    {
                        continue;
                    }

                    dataRow[dataColumn] = PrepareTestLibraryUniversalExportTextValue(ConvertExportValue(dataRow[dataColumn]), mode);
                }
            }
        }

        /// <summary>
        /// Handles HTML text per format. Xls and Xlsx get plain text, and Xls is also capped at
        /// 32767 characters, the most an Excel cell can hold. Xml and Csv keep the HTML markup. Any
        /// other mode throws ArgumentOutOfRangeException inside the calling action's wrapped
        /// delegate.
        /// </summary>
        [NotNull]
        private static string PrepareTestLibraryUniversalExportTextValue([NotNull] string text, TestLibraryUniversalExportMode mode)
        {
            return mode switch
            {
                TestLibraryUniversalExportMode.Xls => text
                    .ConvertHtmlToPlainText()
                    .MakeMaxLength(32767),
                TestLibraryUniversalExportMode.Xlsx => text.ConvertHtmlToPlainText(),
                TestLibraryUniversalExportMode.Xml => text,
                TestLibraryUniversalExportMode.Csv => text,
                _ => throw new ArgumentOutOfRangeException(nameof(mode))
            };
        }

        /// <summary>
        /// Searches the shared definition list linearly, comparing the column name each definition
        /// uses in the given mode ordinally. The first match wins. When none matches, the method
        /// returns false and sets the out parameter to null.
        /// </summary>
        private static bool TryGetTestLibraryUniversalExportColumnDefinition(string dataColumnName, TestLibraryUniversalExportMode mode, out TestLibraryUniversalExportColumnDefinition definition)
        {
            foreach (TestLibraryUniversalExportColumnDefinition candidate in TestLibraryUniversalExportColumnDefinitions)
            {
                if (!string.Equals(candidate.GetColumnName(mode), dataColumnName, StringComparison.Ordinal))
                {
                    continue;
                }

                definition = candidate;
                return true;
            }

            definition = null;
            return false;
        }

        /// <summary>
        /// Attribute columns depend on the project's attributes setting and quick-row columns on
        /// its quick test case setting; every other column is offered. The attributes arm is tested
        /// first, so a definition flagged as both follows the attributes setting.
        /// </summary>
        private static bool IsTestLibraryUniversalExportColumnAvailable([NotNull] Runtime.Code.BusinessLogic.Projects.Project project, [NotNull] TestLibraryUniversalExportColumnDefinition definition)
        {
            return definition switch
            {
                { IsAttributes: true } => project.Settings.SettingsAttributeStyles.AttributesEnabled,
                { IsQuickRows: true } => project.Settings.SettingsQuickStyles.AllowQuickTestCases,
                _ => true
            };
        }

        /// <summary>
        /// Looks up the definition's resource name in WebUiRes using the WebUiRes culture. If that
        /// lookup returns null, the raw id is used as the caption.
        /// </summary>
        [NotNull]
        private static string GetTestLibraryUniversalExportColumnCaption([NotNull] TestLibraryUniversalExportColumnDefinition definition)
        {
            return WebUiRes.ResourceManager.GetString(definition.ResourceName, WebUiRes.Culture) ?? definition.Id;
        }

        /// <summary>
        /// Exports all test cases as XLSX.
        /// </summary>
        [HttpGet("export/xlsx"),
         ReportExportPreview]
        public IActionResult AllExportExcel([FromQuery]string[] columns = null)
        {
            // Whole-library XLSX export. No single item is looked up, so there is no tree view
            // check, and the export right is asked of the test unit root. Both unit and case are
            // passed as null, and Xlsx mode gives plain text without the XLS length cap. The
            // project name, not an item title, feeds the file name.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }

                var utc = new TestUnitRootUserActionsController(project, user);
                if (!utc.CanExportTestCasesToExcel())
                {
                    return HttpForbiddenResult();
                }

                var dt = GenerateTestLibraryExportDataTable(project, null, null, columns, TestLibraryUniversalExportMode.Xlsx);

                string downloadFileName = MakeLocalizedDownloadFileName(project.Name,
                    WebUiRes.UiTestLibrary_2B8EE941.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "xlsx");
                return File(CreateTestLibraryExportExcel(dt),
                    TestLibraryExcelExportContentType, downloadFileName);
            });
        }

        /// <summary>
        /// Exports all as legacy XLS.
        /// </summary>
        [HttpGet("export/xls"),
         ReportExportPreview]
        public IActionResult AllExportLegacyExcel([FromQuery]string[] columns = null)
        {
            // Follows the same flow as the XLSX action but in Xls mode, so long HTML cells are cut
            // to the Excel cell limit before the legacy writer runs.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }

                var utc = new TestUnitRootUserActionsController(project, user);
                if (!utc.CanExportTestCasesToExcel())
                {
                    return HttpForbiddenResult();
                }

                DataTable dt = GenerateTestLibraryExportDataTable(project, null, null, columns, TestLibraryUniversalExportMode.Xls);

                string downloadFileName = MakeLocalizedDownloadFileName(project.Name,
                    WebUiRes.UiTestLibrary_2B8EE941.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "xls");
                return File(CreateTestLibraryExportLegacyExcel(dt),
                    TestLibraryLegacyExcelExportContentType, downloadFileName);
            });
        }

        /// <summary>
        /// Exports the test cases as CSV.
        /// </summary>
        [HttpGet("export"),
         ReportExportPreview,
         Produces("text/csv")]
        public IActionResult AllExport([FromQuery]string[] columns = null)
        {
            // Whole-library CSV export in Csv mode, where HTML cells keep their markup. The
            // response uses a literal UTF-8 text/csv content type.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }

                var utc = new TestUnitRootUserActionsController(project, user);
                if (!utc.CanExportTestCasesToExcel())
                {
                    return HttpForbiddenResult();
                }

                var dt = GenerateTestLibraryExportDataTable(project, null, null, columns, TestLibraryUniversalExportMode.Csv);

                string downloadFileName = MakeLocalizedDownloadFileName(project.Name,
                    WebUiRes.UiTestLibrary_2B8EE941.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "csv");
                return File(CreateTestLibraryExportCsv(dt),"text/csv; charset=utf-8", downloadFileName);
            });
        }

        /// <summary>
        /// Exports all test cases as XML.
        /// </summary>
        [HttpGet("export/xml"),
         Produces("application/xml"),
         ReportExportPreview]
        public IActionResult AllExportXml([FromQuery]string[] columns = null)
        {
            // Whole-library XML export in Xml mode, with HTML text left unchanged and the
            // root-level Excel export right gating it, as for the other library formats.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }

                var utc = new TestUnitRootUserActionsController(project, user);
                if (!utc.CanExportTestCasesToExcel())
                {
                    return HttpForbiddenResult();
                }

                DataTable dt = GenerateTestLibraryExportDataTable(project, null, null, columns, TestLibraryUniversalExportMode.Xml);

                string downloadFileName = MakeLocalizedDownloadFileName(project.Name,
                    WebUiRes.UiTestLibrary_2B8EE941.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "xml");
                return File(CreateTestLibraryExportXml(dt),
                    TestLibraryXmlExportContentType, downloadFileName);
            });
        }

        /// <summary>
        /// Exports the test cases as CSV.
        /// </summary>
        [HttpGet("unit/{id:int}/export"),
         Produces("text/csv")]
        public IActionResult UnitExport([FromRoute]int id, [FromQuery]string[] columns = null)
        {
            // Unit-scoped CSV export. The unit must exist, be visible in the test unit tree and
            // allow import/export for this user, checked in that order. Only the unit is passed to
            // the table builder. The file name uses the unit title, read through the ITitle cast,
            // and the localized word for test cases.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }

                var testUnit = project.TestUnitManager.GetTestUnitByID(id);
                if (testUnit == null)
                {
                    return JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);
                }

                var treeController = new TestUnitTreeController(project, user);
                if (!treeController.CanViewTestUnit(testUnit))
                {
                    return HttpForbiddenResult();
                }
                var utc = new TestUnitUserActionsController(project, user);
                if (!utc.CanImportExport (testUnit))
                {
                    return HttpForbiddenResult();
                }

                var dt = GenerateTestLibraryExportDataTable(project, testUnit, null, columns, TestLibraryUniversalExportMode.Csv);

                string downloadFileName = MakeLocalizedDownloadFileName(((ITitle)testUnit).TitleIntelligent,
                    WebUiRes.UiTestCases_C69B7AD7.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "csv");
                return File(CreateTestLibraryExportCsv(dt),"text/csv; charset=utf-8", downloadFileName);
            });
        }

        /// <summary>
        /// Exports the test cases as XLSX.
        /// </summary>
        [HttpGet("unit/{id:int}/export/xlsx")]
        public IActionResult UnitExportExcel([FromRoute]int id, [FromQuery]string[] columns = null)
        {
            // Runs the same checks as the unit CSV action, then uses Xlsx mode, where HTML becomes
            // plain text with no length cap.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }

                var testUnit = project.TestUnitManager.GetTestUnitByID(id);
                if (testUnit == null)
                {
                    return JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);
                }

                var treeController = new TestUnitTreeController(project, user);
                if (!treeController.CanViewTestUnit(testUnit))
                {
                    return HttpForbiddenResult();
                }
                var utc = new TestUnitUserActionsController(project, user);
                if (!utc.CanImportExport (testUnit))
                {
                    return HttpForbiddenResult();
                }

                var dt = GenerateTestLibraryExportDataTable(project, testUnit, null, columns, TestLibraryUniversalExportMode.Xlsx);

                string downloadFileName = MakeLocalizedDownloadFileName(((ITitle)testUnit).TitleIntelligent,
                    WebUiRes.UiTestCases_C69B7AD7.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "xlsx");
                return File(CreateTestLibraryExportExcel(dt),
                    TestLibraryExcelExportContentType, downloadFileName);
            });
        }

        /// <summary>
        /// Exports the test cases as legacy XLS.
        /// </summary>
        [HttpGet("unit/{id:int}/export/xls")]
        public IActionResult UnitExportLegacyExcel([FromRoute]int id, [FromQuery]string[] columns = null)
        {
            // Runs the same checks as the unit CSV action, then uses Xls mode, where each HTML
            // cell becomes plain text capped at 32767 characters before the legacy Excel writer
            // runs.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID (this.GetCurrentUserId()); ;
                if (user == null)
                {
                    return UserNotFound();
                }

                var testUnit = project.TestUnitManager.GetTestUnitByID(id);
                if (testUnit == null)
                {
                    return JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);
                }

                var treeController = new TestUnitTreeController(project, user);
                if (!treeController.CanViewTestUnit(testUnit))
                {
                    return HttpForbiddenResult();
                }

                var utc = new TestUnitUserActionsController(project, user);
                if (!utc.CanImportExport (testUnit))
                {
                    return HttpForbiddenResult();
                }

                var dt = GenerateTestLibraryExportDataTable(project, testUnit, null, columns, TestLibraryUniversalExportMode.Xls);

                string downloadFileName = MakeLocalizedDownloadFileName(((ITitle)testUnit).TitleIntelligent,
                    WebUiRes.UiTestCases_C69B7AD7.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"), "xls");
                return File(CreateTestLibraryExportLegacyExcel(dt),
                    TestLibraryLegacyExcelExportContentType, downloadFileName);
            });
        }
    }
}
