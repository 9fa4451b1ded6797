namespace SybeNix.RuntimeWindowsMain.Code.UI;

/// <summary>The kind of item selected in the main tree (several kinds: <see cref="DifferentTypes"/>).</summary>
public enum TreeSelectionType
{
    Nothing,
    Unselect,
    DifferentTypes,
    Workbook,
    Configurator,
    TestUnitRoot,
    TestUnit,
    TestCase,
    TestCaseVariant,
    TestPlanRoot,
    TestPlan,
    TestContainer,
    TestRun,
    TestTemplate,
    TestEnvironment,
    PlannedTestUnit,
    PlannedTestCase,
    PlannedTestCaseVariant,
    ReqRoot,
    ReqChapter,
    ReqFolder,
    ReqDocument,
}
