namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Umfang der von einer Änderung am Testplanungsbaum betroffenen Objekte.
/// </summary>
public sealed record TestPlanningStructureImpact(
    int TestContainerCount,
    int TestPlanCount,
    int TestRunCount,
    int PlannedTestUnitCount,
    int PlannedTestCaseCount,
    int PermissionCount)
{
    /// <summary>
    /// Anzahl der betroffenen Objekte; Berechtigungen zählen nicht mit.
    /// </summary>
    public int AffectedObjectCount =>
        TestContainerCount + TestPlanCount + TestRunCount +
        PlannedTestUnitCount + PlannedTestCaseCount;
}
