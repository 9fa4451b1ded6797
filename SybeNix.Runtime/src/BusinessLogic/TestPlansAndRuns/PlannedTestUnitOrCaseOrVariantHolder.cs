using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;

/// <summary>
/// One node of a selection of planned items: a planned test unit, a planned test case or a planned test case variant.
/// </summary>
public class PlannedTestUnitOrCaseOrVariantHolder
{
    public enum HolderMode
    {
        Unit,
        Case,
        Variant
    }

    /// <summary>
    /// Any other type, including null, throws ArgumentException.
    /// </summary>
    public PlannedTestUnitOrCaseOrVariantHolder(object item)
    {
        switch (item)
        {
            case PlannedTestUnit unit:
                PlannedTestUnit = unit;
                Mode = HolderMode.Unit;
                break;
            case PlannedTestCase testCase:
                PlannedTestCase = testCase;
                Mode = HolderMode.Case;
                break;
            case PlannedTestCaseVariant variant:
                PlannedTestCaseVariant = variant;
                Mode = HolderMode.Variant;
                break;
            default:
                throw new ArgumentException();
        }
    }

    public PlannedTestUnit PlannedTestUnit { get; }

    public PlannedTestCase PlannedTestCase { get; }

    public PlannedTestCaseVariant PlannedTestCaseVariant { get; }

    public HolderMode Mode { get; }

    public int ID => PlannedTestUnit?.ID ?? PlannedTestCase?.ID ?? PlannedTestCaseVariant.ID;
}
