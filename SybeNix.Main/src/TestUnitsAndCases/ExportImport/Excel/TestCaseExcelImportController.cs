/*
 * Imports test cases from an Excel sheet or named range into the project, creating one test case
 * per table row. The sheet is first read into a DataTable, and PreviewAttributeTargets checks the
 * attribute mappings and resolves their targets, throwing before anything is stored if they are
 * invalid or ambiguous. Each row that was not already used then gets a parent folder from its
 * hierarchy cell, field and attribute values, and optional requirement-chapter links. When quick
 * associations exist, rows sharing a group value are folded into quick rows of one test case and
 * skipped later. Calculated values of the parent folder are recomputed once at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel

{
	// The program's own Project namespaces would hide the project class here.
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// Holds only the target project, so one instance can run several imports; all per-import state
    /// lives in the ExcelImportInformation and in locals.
    /// </summary>
    public sealed class TestCaseExcelImportController
    {
        /// <summary>
        /// Supplies the test case, test unit, quick and attribute managers, while requirement
        /// chapters are looked up through info.Project instead.
        /// </summary>
        private readonly Project _project;

        public TestCaseExcelImportController(Project project)
        {
            _project = project;
        }

        /// <summary>
        /// Returns counts of rows started and of association values handled, and throws on
        /// cancellation, invalid mappings or ambiguous attributes; work stored before a throw stays
        /// in place.
        /// </summary>
        public ExcelImportResult Import(
            ExcelImportInformation info,
            Cancelable cancelable)
        {
            ExcelImportResult result = new();
            DataTable table =
                ExcelImportHelper.GetTable(
                    info.SheetRangeName,
                    info.IsRange,
                    info.FirstRowContainsHeader,
                    info.StartRowIndex,
                    info.StartColumnIndex,
                    info.RowCount,
                    info.ColumnCount,
                    info.SourceFilePath);
            // Cancellation is first checked after the sheet has been read and again at the start
            // of each row.
            CancelHelper.CheckThrowCancel(cancelable);

            // Only the checks and exceptions of the preview matter here; its returned descriptions
            // are dropped, so a bad mapping stops the import before the folder or any test case is
            // created.
            PreviewAttributeTargets(info, table);

            // Without a given folder a new top-level one is created and stored, titled with the
            // current local time in short "g" format; it is written back into info, so the final
            // recalculation uses it.
            if (DBObjectBase.IsNullOrEmpty(info.ParentTestUnit))
            {
                info.ParentTestUnit = _project.TestUnitManager.CreateNewTestUnit();
                info.ParentTestUnit.Title =
                    string.Format(
                        Resources.SR_TestCaseExcelImporter_Import_ImportedFromMicrosoftExcel,
                        DateTime.Now.ToString("g"));
                info.ParentTestUnit.Description =
                    string.Format(
                        Resources.SR_TestCaseExcelImporter_Import_CasedFromMicrosoftExcelAt,
                        DateTime.Now.ToString("g"));
                info.ParentTestUnit.OrderPosition =
                    DBObjectBase.GetOrderPositionForNewItem(typeof(TestUnit));
                info.ParentTestUnit.Store();
            }

            // Collects rows already consumed, either as a test case's own row or as members of a
            // quick group, so that later iterations skip them.
            List<DataRow> processRows = [];

            // Counts only rows that start a test case, so the default title for the third created
            // test case is numbered 3 even if sheet rows between them were folded into quick
            // groups.
            int rowIndex = 0;

            foreach (DataRow row in table.AsEnumerable())
            {
                CancelHelper.CheckThrowCancel(cancelable);

                if (processRows.Contains(row))
                {
                    continue; // Zeile wurde schon abgearbeitet
                }

                // Resolves, or creates, the folder path named in the row's first non-blank
                // hierarchy cell below the import folder.
                TestUnit parentTestUnit =
                    checkGetParentTestUnit(
                        info.SourceFilePath,
                        row,
                        info.SheetRangeName,
                        rowIndex,
                        info.ParentTestUnit,
                        info.Associations);

                TestCase testCase =
                    _project.TestCaseManager.CreateNewTestCase();
                testCase.OrderPosition =
                    DBObjectBase.GetOrderPositionForNewItem(testCase.GetType());
                testCase.TestUnit = parentTestUnit;
                using TestCaseVersionChangeScope versionChangeScope =
                    TestCaseVersionService.BeginChange(testCase, MainHost.Current.CurrentUser);
                TestCaseController.CreateDefaultVariants(testCase, parentTestUnit.EffectiveDefaultTestVariantPreset);
                TestCaseVariant testCaseVariant =
                    testCase.PrimaryVariant;
                bool testCaseVariantTextHasChanged = false;

                // Counts the position of each association, which is what the RunningColumnIndex
                // placeholder receives.
                int columnIndex = 0;

                foreach (ExcelImportAssociationInformation asso in info.Associations)
                {
                    string rawValue = getRawValue(info.SourceFilePath, asso, row, info.SheetRangeName, rowIndex, columnIndex);

                    // Each row value is applied in association order, so when two associations
                    // target the same field the later one wins.
                    switch (asso.DestinationFieldType)
                    {
                        case ExcelImportDestinationFieldType.Hierarchy:
                            // schon vorher behandelt
                            break;
                        case ExcelImportDestinationFieldType.Attribute:
                            // Called before the attribute is created and stored for this test
                            // case.
                            testCase.StoreIfEmpty();
                            Attribute attribute = checkCreateAttribute(testCase, asso.DestinationAttributeName,
                                asso.DestinationAttributeStyleFieldType);
                            // Imported attributes are stored with Entail set to false and with the
                            // mapped name, and the cell text goes in as the raw value.
                            attribute.Entail = false;
                            attribute.Name = asso.DestinationAttributeName;
                            attribute.Value = rawValue;
                            attribute.Store();
                            break;
                        case ExcelImportDestinationFieldType.TestCaseName:
                            // A blank or whitespace-only name falls back to the default title with
                            // rowIndex + 1, so rowIndex 0 gives number 1.
                            if (string.IsNullOrEmpty(rawValue) || rawValue.Trim().Length <= 0)
                            {
                                rawValue =
                                    string.Format(
                                        Resources.TestCaseExcelImporter_DefaultTestCaseTitle,
                                        rowIndex + 1);
                            }

                            testCase.Title = rawValue.Trim();
                            break;
                        // The cell text goes through ConvertHelper.ToTimeSpan.
                        case ExcelImportDestinationFieldType.TestCaseEstimatedDuration:
                            testCase.EstimatedDuration =
                                ConvertHelper.ToTimeSpan(rawValue);
                            break;
                        // The three variant text fields are kept on the primary variant only, and
                        // the flag makes sure that variant is stored once after the loop.
                        case ExcelImportDestinationFieldType.TestCasePrerequisites:
                            testCaseVariant.PrerequisitesDescription = rawValue;
                            testCaseVariantTextHasChanged = true;
                            break;
                        case ExcelImportDestinationFieldType.TestCaseTestSteps:
                            testCaseVariant.TestStepsDescription = rawValue;
                            testCaseVariantTextHasChanged = true;
                            break;
                        case ExcelImportDestinationFieldType.TestCaseExpectedResults:
                            testCaseVariant.ExpectedResultsDescription = rawValue;
                            testCaseVariantTextHasChanged = true;
                            break;
                        case ExcelImportDestinationFieldType.TestCaseDescription:
                            testCase.Description = rawValue;
                            break;
                        // The cell is converted to an int and looked up without the data cache; an
                        // ID that matches no chapter is skipped silently.
                        case ExcelImportDestinationFieldType.ReqChapterID:
                            ReqChapter reqChapter =
                                info.Project.RequirementsManager.GetChapterByID(ConvertHelper.ToInt32(rawValue), DataCacheUsage.None);
                            if (reqChapter is not null)
                            {
                                linkToChapter(testCase, reqChapter);
                            }
                            break;
                        // Quick values are written after the test case is stored, in the group
                        // pass below.
                        case ExcelImportDestinationFieldType.Quick:
                            // nach den alle generellen einfügen in den Testfall
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Counts every association on every row, including hierarchy and quick ones,
                    // so 3 rows with 4 associations give 12.
                    result.ImportedDataCount++;
                    columnIndex++;
                }

                // Applies only when a prefix or suffix is set; a null part counts as empty, so
                // prefix "TC-" with title "Login" gives "TC-Login".
                if (!(
                        string.IsNullOrEmpty(info.TestCaseNamePrefix)
                        &&
                        string.IsNullOrEmpty(info.TestCaseNameSuffix)))
                {
                    testCase.Title =
                        (info.TestCaseNamePrefix ?? string.Empty)
                        +
                        testCase.Title
                        +
                        (info.TestCaseNameSuffix ?? string.Empty);
                }

                testCase.Store();

                if (testCaseVariantTextHasChanged)
                {
                    testCaseVariant.Store();
                }

                // All quick associations feed one quick grid; the first one's style field decides
                // which quick style the test case gets.
                ExcelImportAssociationInformation[] quickExcelImportAssociationInformations =
                    info.Associations
                        .Where(a => a.DestinationFieldType == ExcelImportDestinationFieldType.Quick).ToArray();
                if (quickExcelImportAssociationInformations.Any())
                {
                    HashSet<string> referenceFields = new();
                    foreach (ExcelImportAssociationInformation asso in quickExcelImportAssociationInformations)
                    {
                        referenceFields.Add(asso.SourceQuickGroupFieldName);
                    }

                    // Groups are taken from rows not yet consumed, using a copy of the list taken
                    // before this row is added.
                    DataRow[] groupRows = getGroupRows(processRows.ToArray(), table, row, referenceFields.ToArray());
                    // The reference row is always first in the result, so a length above one means
                    // at least one other row shares a group value; a lone row stays a normal test
                    // case.
                    if (groupRows.Length > 1) // wenn es mehr als eine gibt (es ist immer die ReferenceRow + n). 
                    {
                        QuickStyleField quickStyleField =
                            _project.QuickManager.GetQuickStyleFieldByID(quickExcelImportAssociationInformations[0]
                                .DestinationQuickStyleFieldID);
                        testCase.QuickStyle = quickStyleField.QuickStyle;
                        testCase.IsQuick = true;
                        testCase.Store();

                        // The reference row also becomes a quick row, so a group of three rows
                        // gives three quick rows on the primary variant.
                        foreach (DataRow quickGridRow in groupRows)
                        {
                            TestCaseQuickRow quickRow = _project.TestCaseManager.CreateNewTestCaseQuickRow();
                            // The quick row is stored before EnsureCells, and the cells it gets
                            // are then looked up by style field.
                            quickRow.Variant = testCaseVariant;
                            quickRow.Store();
                            quickRow.EnsureCells();

                            foreach (ExcelImportAssociationInformation asso in quickExcelImportAssociationInformations)
                            {
                                // Row-dependent placeholders receive the group leader's rowIndex
                                // and the column count left over from the main loop, not values
                                // for the grouped row.
                                string rawCell = getRawValue(info.SourceFilePath, asso, quickGridRow, info.SheetRangeName, rowIndex, columnIndex);
                                quickStyleField =
                                    _project.QuickManager.GetQuickStyleFieldByID(asso.DestinationQuickStyleFieldID);
                                TestCaseQuickCell quickCell =
                                    quickRow.Cells.GetCellForStyleField(quickStyleField);
                                // Value and ValueRaw both get the processed cell text.
                                quickCell.Value = rawCell;
                                quickCell.ValueRaw = rawCell;
                                quickCell.Store();
                            }
                        }

                        testCase.Store();
                    }

                    // Marks all group rows as consumed even when the group held only the reference
                    // row.
                    processRows.AddRange(groupRows);
                }

                versionChangeScope.Complete();
                processRows.Add(row);

                result.ImportedRowCount++;
                rowIndex++;
            }

            // Recalculation runs only when at least one association was handled, which needs at
            // least one row and one association.
            if (result.ImportedDataCount > 0)
            {
                // compute the matching attribute values

                new ProjectContextRecalculatorTestUnit(info.ParentTestUnit.Project)
                    .RecalculateCalculatedValues(info.ParentTestUnit);
            }

            return result;
        }

        /// <summary>
        /// Resolves the destination attribute for each row before any data changes happen.
        /// </summary>
        public string[] PreviewAttributeTargets(ExcelImportInformation info, DataTable table)
        {
            // Only attribute associations are checked here; with none the method returns an empty
            // array and no row is read.
            ExcelImportAssociationInformation[] attributeAssociations =
                info.Associations
                    .Where(a => a.DestinationFieldType == ExcelImportDestinationFieldType.Attribute)
                    .ToArray();
            if (attributeAssociations.Length == 0)
            {
                return [];
            }

            // Names must be non-blank and unique regardless of case, so "Priority" and "priority"
            // together count as a duplicate.
            if (attributeAssociations.Any(a => string.IsNullOrWhiteSpace(a.DestinationAttributeName))
                || attributeAssociations
                    .GroupBy(
                        a => a.DestinationAttributeName,
                        StringComparer.OrdinalIgnoreCase)
                    .Any(g => g.Count() > 1))
            {
                throw new InvalidOperationException(Resources.AttributeImportDuplicate);
            }

            // Rejects a style field type or source type that is not a defined enum value, a
            // missing source name, and a ColumnName source whose column is absent from the table.
            if (attributeAssociations.Any(
                    a =>
                    {
                        if (a.DestinationAttributeStyleFieldType != null
                            && !Enum.IsDefined(a.DestinationAttributeStyleFieldType.Value))
                        {
                            return true;
                        }

                        return !(Enum.IsDefined(a.SourceFieldType) && a.SourceFieldName != null)
                               || (a.SourceFieldType == ExcelImportSourceFieldType.ColumnName
                                   && !table.Columns.Contains(a.SourceFieldName));
                    }))
            {
                throw new InvalidOperationException(Resources.AttributeImportInvalidMapping);
            }

            ExcelImportAttributeResolver resolver = new(_project);
            HashSet<string> results = new();
            // Mirrors the row skipping in Import, so the preview sees the same leader rows with
            // the same rowIndex values.
            List<DataRow> processedRows = [];

            int rowIndex = 0;

            foreach (DataRow row in table.AsEnumerable())
            {
                if (processedRows.Contains(row))
                {
                    continue;
                }

                string targetPath;
                // Finds the existing folder a row would land in without creating anything; the
                // parent may be null when no import folder is set yet.
                TestUnit parent = PreviewParent(info, row, rowIndex, out targetPath);
                foreach (ExcelImportAssociationInformation asso in attributeAssociations)
                {
                    ExcelImportAttributeResolution resolution =
                        resolver.Resolve(
                            parent,
                            asso.DestinationAttributeName,
                            asso.DestinationAttributeStyleFieldType);
                    string description =
                        string.Format(
                            Resources.AttributeImportTarget,
                            targetPath,
                            resolution.Description);
                    // An ambiguous resolution throws with the target path in its message, stopping
                    // at the first such row and attribute.
                    if (resolution.IsAmbiguous)
                    {
                        throw new InvalidOperationException(description);
                    }

                    // The HashSet drops repeated descriptions, so rows aiming at the same folder
                    // and attribute show up once.
                    results.Add(description);
                }

                ExcelImportAssociationInformation[] quickAssociations =
                    info.Associations
                        .Where(a => a.DestinationFieldType == ExcelImportDestinationFieldType.Quick)
                        .ToArray();
                // Unlike Import, the group here is built from the live list of consumed rows.
                if (quickAssociations.Length != 0)
                {
                    processedRows.AddRange(
                        getGroupRows(
                            processedRows,
                            table,
                            row,
                            quickAssociations
                                .Select(a => a.SourceQuickGroupFieldName)
                                .Distinct()));
                }

                processedRows.Add(row);
                rowIndex++;
            }

            return results.ToArray();
        }

        private static TestUnit PreviewParent(
            ExcelImportInformation info,
            DataRow row,
            int rowIndex,
            out string targetPath)
        {
            TestUnit parent = info.ParentTestUnit;
            // Without a given folder the path starts with the new-folder text, since Import would
            // create that folder.
            targetPath = parent?.VisualPath ?? Resources.AttributeImportNewFolder;

            // The loop index is passed as the column index, matching the count Import uses for
            // hierarchy cells.
            for (int i = 0; i < info.Associations.Count; i++)
            {
                ExcelImportAssociationInformation asso = info.Associations[i];
                if (asso.DestinationFieldType == ExcelImportDestinationFieldType.Hierarchy)
                {
                    string hierarchy =
                        getRawValue(
                            info.SourceFilePath,
                            asso,
                            row,
                            info.SheetRangeName,
                            rowIndex,
                            i,
                            hierarchy: true);
                    if (!string.IsNullOrWhiteSpace(hierarchy))
                    {
                        // Splits on ";", "»", "\" and " - " and trims each part, so
                        // "Smoke;Login\Valid" gives Smoke, Login and Valid, and the path grows by
                        // " / Smoke / Login / Valid".
                        string[] names =
                            hierarchy.Trim()
                                .Split(
                                    [";", "»", "\\", " - "],
                                    StringSplitOptions.RemoveEmptyEntries)
                                .Select(s => s.Trim())
                                .Where(s => s.Length > 0)
                                .ToArray();
                        targetPath += " / " + string.Join(" / ", names);
                        // Walks existing child folders by case-insensitive trimmed title and stops
                        // at the first missing name, returning the deepest folder that already
                        // exists.
                        foreach (string name in names)
                        {
                            TestUnit candidate =
                                parent?.ChildTestUnits
                                    .FirstOrDefault(c => string.Equals(c.Title.Trim(), name, StringComparison.OrdinalIgnoreCase));
                            if (candidate is null)
                            {
                                break;
                            }

                            parent = candidate;
                        }

                        // Only the first hierarchy association with a non-blank value is used.
                        break;
                    }
                }
            }

            return parent;
        }

        private static void linkToChapter(
            TestCase testCase,
            IChainElement reqChapter)
        {
            ChainingManager chainingManager = new(testCase.Project);
            // The link is made with default store options and no user; its return value is not
            // used.
            _ = chainingManager.LinkChainElementToOtherChainElement(
                testCase,
                reqChapter,
                default(DBObjectStoreOptions),
                default(User));
        }

        private static DataRow[] getGroupRows(
            IEnumerable<DataRow> processRows,
            DataTable table,
            DataRow referenceRow,
            IEnumerable<string> referenceFields)
        {
            // The reference row is placed first so callers can tell a real group by its length.
            List<DataRow> list = [referenceRow];
            list.AddRange(
                table.AsEnumerable()
                    .Where(
                        row =>
                            !processRows.Contains(row)
                            && !ReferenceEquals(referenceRow, row)
                            && isRowMatch(referenceRow, row, referenceFields)));
            return list.ToArray();
        }

        private static bool isRowMatch(
            DataRow referenceRow,
            DataRow row,
            IEnumerable<string> referenceFields)
        {
            // A row matches when any one of the group fields is equal, not all of them; Equals
            // compares the boxed cell values, so two DBNull cells also match.
            return referenceFields.Any(referenceField => Equals(row[referenceField], referenceRow[referenceField]));
        }

        private static string getRawValue(
            System.IO.FileInfo sourceFilePath,
            ExcelImportAssociationInformation asso,
            DataRow row,
            string sheetRangeName,
            int rowIndex,
            int columnIndex,
            bool hierarchy = false)
        {
            string rawValue;
            // Macro and formula sources ignore the row cell entirely and build text from the
            // association's name and placeholders.
            switch (asso.SourceFieldType)
            {
                case ExcelImportSourceFieldType.Macro:
                case ExcelImportSourceFieldType.ExcelFormula:
                    // A macro name is wrapped as "$(name)", so "ExcelImporter.RunningRowIndex"
                    // becomes "$(ExcelImporter.RunningRowIndex)" and, for rowIndex 3, the text
                    // "3"; formula text keeps its own placeholders.
                    rawValue = asso.SourceFieldType == ExcelImportSourceFieldType.Macro ? "$("+asso.SourceFieldName+")" : asso.SourceFieldName;
                    rawValue = rawValue.Replace("$(ExcelImporter.SourceFileName)", sourceFilePath.Name);
                    rawValue = rawValue.Replace("$(ExcelImporter.SourceFilePath)", sourceFilePath.FullName);
                    rawValue = rawValue.Replace("$(ExcelImporter.SourceFolderPath)", sourceFilePath.DirectoryName);
                    rawValue = rawValue.Replace("$(ExcelImporter.WorkbookOrRangeName)", sheetRangeName);
                    rawValue = rawValue.Replace("$(ExcelImporter.RunningRowIndex)", rowIndex.ToString(CultureInfo.InvariantCulture));
                    rawValue = rawValue.Replace("$(ExcelImporter.RunningColumnIndex)", columnIndex.ToString(CultureInfo.InvariantCulture));
                    // Placeholders left over after the importer's own ones are expanded by the
                    // host.
                    rawValue = ((IPlaceholdersExpander)MainHost.Current).ExpandPlaceHolders(rawValue);
                    break;
                default:
                    // Any other source type reads the named column of the row, which throws when
                    // the column does not exist.
                    rawValue = ConvertHelper.ToString(row[asso.SourceFieldName]);
                    break;
            }

            // The steps run in a fixed order: trim, HTML-encode, URL detection, then line breaks
            // to HTML, so markup added by the last two is never encoded; hierarchy values skip
            // encoding and line-break formatting so folder names stay plain.
            if (rawValue != null)
            {
                if (asso.WantTrim)
                {
                    rawValue = rawValue.Trim();
                }

                if (asso.WantHtmlEncode
                    &&
                    !hierarchy)
                {
                    rawValue = WebUtility.HtmlEncode(rawValue);
                }

                if (asso.WantDetectUrls)
                {
                    rawValue = SybeNixStringHelper.DetectAndFormatUrlsInString(rawValue);
                }

                if (asso.WantConvertLineBreaksToHtml
                    &&
                    !hierarchy)
                {
                    rawValue = HtmlHelper.FormatMultiLine(rawValue);
                }
            }

            return rawValue;
        }

        /// <summary>
        /// Prüft die Inhalte der Zelle, ob sie die Steuer-Direktive für Eltern-Elmente enthalten, d.h. Szenario - Testgruppe - Testergebnis. Wenn es so ist, geht sie in der
        /// Hierarchie so tief, dass die Zelle gerade eben vor dem Sprung in eine Zeile war.
        /// </summary>
        /// <param name="sourceFileInfo">Die Excel-Datei, aus der Daten gezogen werden.</param>
        /// <param name="row">The row in the import table.</param>
        /// <param name="sheetRangeName">Name des der Arbeitsmappe bzw. des Tabellenbereiches in Excel.</param>
        /// <param name="rowIndex">Zeilenindex des Import-Tabellenbereichs der Excel-Datei.</param>
        /// <param name="parentTestUnit">Eltern-Testordner, der ggf. für die Baumunterteilung verwendet wird.</param>
        /// <param name="excelImportAssociations">All currently active column-to-field associations.</param>
        /// <returns>Ziel - Testordner</returns>
        private static TestUnit checkGetParentTestUnit(
            System.IO.FileInfo sourceFileInfo,
            DataRow row,
            string sheetRangeName,
            int rowIndex,
            TestUnit parentTestUnit,
            IEnumerable<ExcelImportAssociationInformation> excelImportAssociations)
        {
            // Counts every association, not only hierarchy ones, so the column index matches the
            // one Import uses.
            int columnIndex = 0;

            foreach (ExcelImportAssociationInformation asso in excelImportAssociations)
            {
                if (asso.DestinationFieldType == ExcelImportDestinationFieldType.Hierarchy)
                {
                    // The hierarchy flag keeps folder names free of HTML encoding and line-break
                    // markup.
                    string rawValue = getRawValue(sourceFileInfo, asso, row, sheetRangeName, rowIndex, columnIndex, hierarchy: true);
                    if (!string.IsNullOrEmpty(rawValue)
                        && rawValue.Trim().Length > 0)
                    {
                        // Unlike the preview, the parts are not trimmed here, so "A » B" yields "A
                        // " and " B".
                        string[] hierarchy =
                            rawValue
                                .Trim()
                                .Split(
                                    [";", "»", "\\", " - "],
                                    StringSplitOptions.RemoveEmptyEntries);
                        // Returns at the first hierarchy association with text; later hierarchy
                        // associations are never read.
                        return new TestUnitController(parentTestUnit.Project).CheckCreateTestUnitsByName(parentTestUnit, hierarchy);
                    }
                }

                columnIndex++;
            }

            return parentTestUnit;
        }

        private Attribute checkCreateAttribute(
            TestCase testCase,
            string attributeName,
            AttributeStyleFieldType? attributeStyleFieldType)
        {
            // The style field is resolved against the test case's folder, which is the row's
            // parent folder set just before.
            AttributeStyleField attributeStyleField =
                checkCreateAttributeStyleField(testCase.TestUnit, attributeName, attributeStyleFieldType);
            Attribute attribute =
                testCase.GetAttribute(attributeName, attributeStyleField);
            // Marks the attribute's UI category with the Excel-import text every time it is
            // fetched.
            attribute.UICategoryName = Resources.SR_TestCaseExcelImporter_checkCreateAttribute_ExcelImported;
            return attribute;
        }

        private AttributeStyleField checkCreateAttributeStyleField(
            TestUnit parent,
            string attributeName,
            AttributeStyleFieldType? attributeStyleFieldType)
        {
            ExcelImportAttributeResolution resolution =
                new ExcelImportAttributeResolver(_project)
                    .Resolve(parent, attributeName, attributeStyleFieldType);
            // An ambiguous match throws during the import as well, though the preview already
            // stops such cases earlier.
            if (resolution.IsAmbiguous)
            {
                throw new InvalidOperationException(resolution.Description);
            }

            // An existing matching field is reused, so importing again does not create duplicate
            // fields.
            if (resolution.Field is not null)
            {
                return resolution.Field;
            }

            AttributeStyle attributeStyle =
                resolution.CreationStyle;
            // When the resolver names no style to create in, a new style is created and stored
            // with the Excel-import name, which gives one extra style each time this branch runs.
            if (DBObjectBase.IsNullOrEmpty(attributeStyle))
            {
                attributeStyle = _project.AttributeManager.CreateNewAttributeStyle();
                attributeStyle.Name =
                    Resources.SR_TestCaseExcelImporter_checkCreateAttribute_ExcelImported;
                attributeStyle.Store();
            }

            AttributeStyleField result =
                _project.AttributeManager.CreateNewAttributeStyleField();
            result.AttributeStyle = attributeStyle;
            result.Name = attributeName;
            // Without a requested type the new field keeps the default FieldType of a newly
            // created field.
            if (attributeStyleFieldType != null)
            {
                result.FieldType = attributeStyleFieldType.Value;
            }

            result.Store();
            return result;
        }
    }
}
