/*
 * Copies one edited grid row into a persisted result detail for a planned test case variant and
 * result item. The detail is reused from the destination row or newly created, linked to its
 * owners, and stored, and then each non-Result column updates its cell and, for Check or List
 * fields, the detail's test result. The protected virtual methods are the points where a subclass
 * can change how details, cells and results are found or made.
 */
namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick.ForWizard;

using System;
using System.Data;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;

using VelbeLio;

using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using QuickStyleFieldMainType = SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick.ForWizard.WizardQuickStyleFieldMainType;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.Helper;

public class PlannedTestCaseResultItemQuickRowStorer
{
    private readonly PlannedTestCaseVariant _plannedTestCaseVariant;
    private readonly PlannedTestCaseResultItem _plannedTestCaseResultItem;

    public PlannedTestCaseResultItemQuickRowStorer(PlannedTestCaseVariant plannedTestCaseVariant, PlannedTestCaseResultItem plannedTestCaseResultItem)
    {
        this._plannedTestCaseVariant = plannedTestCaseVariant;
        this._plannedTestCaseResultItem = plannedTestCaseResultItem;
    }

    public RetestExecutionEvidence RetestEvidence { get; set; }

    /// <summary>
    /// The index becomes the detail's order position. A null destinationRow throws, while a null
    /// sourceRow fails when its table is read.
    /// </summary>
    public PlannedTestCaseResultItemDetail StoreRowToObject(PlannedTestCaseQuickRow destinationRow, DataRow sourceRow, int index)
    {
        if (destinationRow == null)
        {
            throw new ArgumentNullException();
        }

        // The destination row is stored (if empty) before the detail is attached to it.
        destinationRow.StoreIfEmpty();

        var detail = this.ReadDetail(destinationRow) ?? this.CreateDetail();
        detail.PlannedQuickRow = destinationRow;
        detail.PlannedTestCase = this.ReadPlannedTestCase();
        detail.PlannedTestCaseVariant = this._plannedTestCaseVariant;
        detail.ResultItem = this._plannedTestCaseResultItem;
        // The detail is stored once here, before its cells are ensured, and again at the end once
        // the values are filled in.
        detail.Store();
        this.EnsureDetailCells(detail);

        foreach (DataColumn column in sourceRow.Table.Columns)
        {
            // The hidden helper column has no field and is skipped.
            if (column.ColumnName != "_ZT_HIDDEN_COLUMN")
            {
                var field = (QuickStyleField)column.ExtendedProperties["F"];
                // A missing "F" property gives a null field. Null is not equal to Result, so such
                // a column enters the switch, matches no case and throws
                // ArgumentOutOfRangeException.
                if (field?.FieldMainType != QuickStyleFieldMainType.Result)
                {
                    var rawValue = DBHelper.ReadFieldString(sourceRow[column]);
                    switch (field?.FieldMainType)
                    {
                        case QuickStyleFieldMainType.TextOrError:
                            break;

                        // Every Check or List column overwrites TestResult, so when there are
                        // several, the last one in column order wins.
                        case QuickStyleFieldMainType.Check:
                            detail.TestResult = this.getTestResultForCheckBox(field, rawValue);
                            break;

                        case QuickStyleFieldMainType.List:
                            detail.TestResult = this.getTestResultForDropDownList(field, rawValue);
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // TextOrError columns skip the result step but still have their cell filled
                    // here.
                    var cell = this.ReadDetailCell(detail, field);
                    cell.ValueRaw = rawValue;
                    // The raw text is always kept. The displayed value is HTML only when the field
                    // allows markdown.
                    cell.Value = field.FieldInfo.AllowMarkdown
                        ? MarkdownToHtmlConverter.Convert(rawValue)
                        : rawValue;
                    cell.Store();
                }
            }
        }

        ((IOrderPosition)detail).OrderPosition = index;
        // Retest evidence is optional and is bound only after the order position is set.
        if (this.RetestEvidence is not null)
        {
            RetestAnalysisService.BindExecution(detail, this.RetestEvidence);
        }

        detail.Store();
        return detail;
    }

    private TestResult getTestResultForDropDownList(QuickStyleField quickStyle, string value)
    {
        // An empty selection leaves the detail with no test result (null) rather than converting
        // an empty string.
        if (!string.IsNullOrEmpty(value))
        {
            return this.ReadTestResult(quickStyle, value);
        }
        return null;
    }

    private TestResult getTestResultForCheckBox(QuickStyleField quickStyle, string value)
    {
        // The cast throws InvalidCastException if the field's info is not the checkbox result
        // provider.
        var quickStyleField = (QuickStyleFieldPropertyGridProviderResultAsCheckBox)quickStyle.FieldInfo;
        // An empty value maps to the indeterminate result, a value that converts to true maps to
        // the checked result, and anything else maps to the unchecked result. The chosen entry is
        // then resolved against the field's project.
        return this.ReadTestResult(
            quickStyle,
            string.IsNullOrEmpty(value)
                ? quickStyleField.IndeterminateTestResult
                : value.ToBoolean()
                    ? quickStyleField.CheckedTestResult
                    : quickStyleField.UncheckedTestResult);
    }

    protected virtual PlannedTestCaseResultItemDetail ReadDetail(PlannedTestCaseQuickRow row)
    {
        // An existing detail on the row is reused. A null here makes StoreRowToObject create a new
        // one.
        return row.DetailResultItem;
    }

    protected virtual PlannedTestCaseResultItemDetail CreateDetail()
    {
        // New details are created through the variant's project and attributed to the current
        // user.
        return this._plannedTestCaseVariant.Project.TestRunManager.CreateNewPlannedTestCaseResultItemDetail(MainHost.Current.CurrentUser);
    }

    protected virtual PlannedTestCase ReadPlannedTestCase()
    {
        return this._plannedTestCaseVariant.PlannedTestCase;
    }

    protected virtual void EnsureDetailCells(PlannedTestCaseResultItemDetail detail)
    {
        detail.EnsureCells();
    }

    protected virtual PlannedTestCaseResultItemDetailCell ReadDetailCell(PlannedTestCaseResultItemDetail detail, QuickStyleField field)
    {
        return detail.Cells.GetCellForStyleField(field);
    }

    protected virtual TestResult ReadTestResult(QuickStyleField field, string value)
    {
        return TestResultConverter.GetTestResultIntelligent(field.Project, value);
    }
}
