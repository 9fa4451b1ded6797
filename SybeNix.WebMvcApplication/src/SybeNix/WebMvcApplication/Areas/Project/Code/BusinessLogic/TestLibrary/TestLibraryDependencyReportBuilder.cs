/*
 * Builds a table of test case dependencies for the whole test library, one test unit with an
 * optional subtree, or a single test case, limited to what the given user may view. The public
 * entry points gather test cases and pass them to CreateReport. For units, EnumerateVisibleUnits
 * walks the tree depth first and the results are deduplicated by ID. CreateReport adds one
 * DataTable row per dependency and counts units, cases, dependencies, and dependencies whose
 * target is missing or not viewable. Both tree controllers are built once from the project and
 * user, and every visibility check goes through them.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using System.Data;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using ProjectEntity = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class TestLibraryDependencyReportBuilder
{
    /// <summary>
    /// Checks whether the user may view a test unit; built in the constructor for the same project
    /// and user as _caseTreeController.
    /// </summary>
    private readonly TestUnitTreeController _unitTreeController;
    private readonly TestCaseTreeController _caseTreeController;
    /// <summary>
    /// Source of root units and of the dependency lists read in CreateReport; assigned only in the
    /// constructor.
    /// </summary>
    private ProjectEntity _project;

    public TestLibraryDependencyReportBuilder(ProjectEntity project, User user)
    {
        _project = project;
        _unitTreeController = new TestUnitTreeController(_project, user);
        _caseTreeController = new TestCaseTreeController(_project, user);
    }

    /// <summary>
    /// Starts from all root units in their natural sort order and uses a fixed localized title.
    /// </summary>
    public TestLibraryDependencyReportResult CreateForRoot(bool includeChildUnits)
    {
        return CreateForUnits(
            _project.TestUnitManager.GetRootTestUnits().OrderBy(x => x),
            includeChildUnits,
            SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependenciesForTestLibrary_F6EF0155);
    }

    /// <summary>
    /// If rootUnit itself is not viewable, EnumerateVisibleUnits yields nothing, so the report is
    /// empty with a unit count of 0 but still carries the unit's title.
    /// </summary>
    public TestLibraryDependencyReportResult CreateForUnit(TestUnit rootUnit, bool includeChildUnits)
    {
        return CreateForUnits(
            [rootUnit],
            includeChildUnits,
            string.Format(CultureInfo.CurrentCulture, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependenciesFor0_052450EF, rootUnit.TitleIntelligent));
    }

    public TestLibraryDependencyReportResult CreateForCase(TestCase testCase)
    {
        var title = string.Format(CultureInfo.CurrentCulture, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependenciesFor0_052450EF, testCase.TitleIntelligent);
        // Counts the owning unit as one when present. The case's own visibility is checked in
        // CreateReport, so a hidden case gives one unit, zero cases and no rows.
        var testUnitCount = testCase.TestUnit is null ? 0 : 1;

        return CreateReport([testCase], testUnitCount, title);
    }

    private TestLibraryDependencyReportResult CreateForUnits(IEnumerable<TestUnit> rootUnits, bool includeChildUnits, string title)
    {
        // Keeps the first unit per ID, so a unit reached twice, for example from a root list [A,
        // A], is listed and counted once. A hidden unit drops its whole subtree.
        var testUnits = rootUnits.SelectMany(unit => EnumerateVisibleUnits(unit, includeChildUnits)).GroupBy(unit => unit.ID).Select(group => group.First()).ToList();
        // CreateReport checks visibility again for each case, which is what lets CreateForCase
        // pass an unchecked case.
        var testCases = testUnits
            .SelectMany(unit => unit.ChildTestCases.OrderBy(x => x))
            .Where(testCase => _caseTreeController.CanViewTestCase(testCase))
            .ToList();

        return CreateReport(testCases, testUnits.Count, title);
    }

    private TestLibraryDependencyReportResult CreateReport(IEnumerable<TestCase> testCases, int testUnitCount, string title)
    {
        var table = CreateTable();
        var columns = CreateColumns(table);
        var testCaseCount = 0;
        var dependencyCount = 0;
        var hiddenDependencyCount = 0;

        // Sorts all cases together by their natural order, replacing the unit-by-unit order built
        // in CreateForUnits.
        var orderedTestCases = testCases.OrderBy(x => x);
        foreach (var testCase in orderedTestCases)
        {
            // Hidden cases are neither counted nor listed, and their dependencies are skipped.
            if (!_caseTreeController.CanViewTestCase(testCase))
            {
                continue;
            }

            testCaseCount++;

            var dependencies = _project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(testCase).OrderBy(x => x);
            foreach (var dependency in dependencies)
            {
                var dependsOnTestCase = dependency.DependsOnTestCase;
                // A null target counts as not visible, so missing targets also raise
                // hiddenDependencyCount.
                var isDependsOnVisible = dependsOnTestCase is not null && _caseTreeController.CanViewTestCase(dependsOnTestCase);
                var row = table.NewRow();
                FillRow(row, columns, testCase, dependency, dependsOnTestCase, isDependsOnVisible);
                table.Rows.Add(row);

                dependencyCount++;

                // Example: three dependencies, one pointing to a hidden case and one with a null
                // target, give dependencyCount 3 and hiddenDependencyCount 2.
                if (!isDependsOnVisible)
                {
                    hiddenDependencyCount++;
                }
            }
        }

        return new TestLibraryDependencyReportResult(table, title, testUnitCount, testCaseCount, dependencyCount, hiddenDependencyCount
        );
    }

    /// <summary>
    /// Lazy recursive pre-order walk that yields each parent before its children, with the children
    /// in sorted order. Visibility checks run only while the caller enumerates. A hidden unit
    /// yields nothing below it, even if some descendants are viewable.
    /// </summary>
    private IEnumerable<TestUnit> EnumerateVisibleUnits(TestUnit unit, bool includeChildUnits)
    {
        if (!_unitTreeController.CanViewTestUnit(unit))
        {
            yield break;
        }

        yield return unit;

        if (!includeChildUnits)
        {
            yield break;
        }

        foreach (var childUnit in unit.ChildTestUnits.OrderBy(x => x))
        {
            foreach (var visibleChild in EnumerateVisibleUnits(childUnit, includeChildUnits))
            {
                yield return visibleChild;
            }
        }
    }

    /// <summary>
    /// Locale is set to the current culture so that string comparison and formatting inside the
    /// table follow the UI culture.
    /// </summary>
    private static DataTable CreateTable()
    {
        return new DataTable(SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependencies_4BB22E61)
        {
            Locale = CultureInfo.CurrentCulture
        };
    }

    /// <summary>
    /// Columns are added in argument order, which must match the record's positional order because
    /// FillRow addresses cells through the record. Captions become column names, so two equal
    /// resource texts would make Columns.Add throw DuplicateNameException.
    /// </summary>
    private static DependencyReportColumns CreateColumns(DataTable table)
    {
        return new DependencyReportColumns(
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiTestUnit_1F225811, typeof(string)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiTestUnitPath_95E4240A, typeof(string)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiTestCaseId_7B4A3C25, typeof(int)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiTestCase_926CE325, typeof(string)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiTestCasePath_348C94BC, typeof(string)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiQuickTestCase_10C4686E, typeof(bool)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependencyId_FAC52126, typeof(int)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependencyOrder_E356E664, typeof(int)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependentTestCaseId_6DF6D6A7, typeof(int)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependentTestCaseVisible_589E7CB5, typeof(bool)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependentTestCaseStatus_26CCC3B0, typeof(string)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependentTestUnit_DA2C80EF, typeof(string)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependentTestCase_765F1032, typeof(string)),
            AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.UiDependentTestCasePath_3275E3F1, typeof(string)));
    }

    private static DataColumn AddColumn(DataTable table, string caption, Type type)
    {
        return table.Columns.Add(caption, type);
    }

    /// <summary>
    /// Fills one row for a dependency. Details of the target case are written only when it is
    /// visible; otherwise its ID is DBNull and its unit, title and path are empty.
    /// </summary>
    private static void FillRow(DataRow row, DependencyReportColumns columns, TestCase testCase, TestCaseDependency dependency, TestCase? dependsOnTestCase, bool isDependsOnVisible)
    {
        var testUnit = testCase.TestUnit;
        // The target's unit is taken only when the target is visible, so its unit column stays
        // empty otherwise.
        var dependsOnUnit = isDependsOnVisible ? dependsOnTestCase?.TestUnit : null;

        row[columns.TestUnit] = DecideText(testUnit?.TitleIntelligent, testUnit?.Title);
        row[columns.TestUnitPath] = DecideText(testUnit?.NumberedFullVisualPath, testUnit?.FullVisualPath);
        row[columns.TestCaseId] = testCase.ID;
        row[columns.TestCase] = DecideText(testCase.TitleIntelligent, testCase.Title);
        row[columns.TestCasePath] = DecideText(testCase.NumberedFullVisualPath, testCase.FullVisualPath);
        row[columns.IsQuick] = testCase.IsQuick;
        row[columns.DependencyId] = dependency.ID;
        row[columns.DependencyOrder] = dependency.OrderPosition;
        // DBNull is used because the int column cannot hold an empty string.
        row[columns.DependsOnTestCaseId] = isDependsOnVisible ? dependency.DependsOnTestCaseID : DBNull.Value;
        row[columns.DependsOnVisible] = isDependsOnVisible;
        // Status is Missing for a null target, Visible for a viewable one, and NotVisible for the
        // rest.
        row[columns.DependsOnStatus] = dependsOnTestCase is null ? SybeNix.WebMvcApplication.Localization.WebUiRes.UiMissing_61E8B65D : isDependsOnVisible ? SybeNix.WebMvcApplication.Localization.WebUiRes.UiVisible_B651775B : SybeNix.WebMvcApplication.Localization.WebUiRes.UiNotVisible_EBC907CF;
        row[columns.DependsOnUnit] = DecideText(dependsOnUnit?.TitleIntelligent, dependsOnUnit?.Title);
        row[columns.DependsOnTestCase] = isDependsOnVisible ? DecideText(dependsOnTestCase?.TitleIntelligent, dependsOnTestCase?.Title) : string.Empty;
        row[columns.DependsOnPath] = isDependsOnVisible ? DecideText(dependsOnTestCase?.NumberedFullVisualPath, dependsOnTestCase?.FullVisualPath) : string.Empty;
    }

    /// <summary>
    /// Returns the first value that is not null or whitespace, otherwise an empty string. Example:
    /// ("  ", "Login") gives "Login" and (null, null) gives "", so the intelligent title or
    /// numbered path wins only when it has text.
    /// </summary>
    private static string DecideText(params string?[] values)
    {
        foreach (var value in values)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Holds the DataColumn objects so that FillRow can set cells by column object instead of by
    /// localized caption.
    /// </summary>
    private sealed record DependencyReportColumns(
        DataColumn TestUnit,
        DataColumn TestUnitPath,
        DataColumn TestCaseId,
        DataColumn TestCase,
        DataColumn TestCasePath,
        DataColumn IsQuick,
        DataColumn DependencyId,
        DataColumn DependencyOrder,
        DataColumn DependsOnTestCaseId,
        DataColumn DependsOnVisible,
        DataColumn DependsOnStatus,
        DataColumn DependsOnUnit,
        DataColumn DependsOnTestCase,
        DataColumn DependsOnPath
    );
}
