/*
 * Holds one test run as a flat list row: every value is a settable property, and dates and users
 * are plain strings, so any formatting happens before the model is filled.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public sealed class TestRunInListViewModel
{
    public int ElementID { get; set; }
    public string Name { get; set; }
    public string Title { get; set; }
    public string TitleIntelligent { get; set; }
    public string FullVisualParentPath { get; set; }
    public string State { get; set; }
    public string TestEnvironmentName { get; set; }
    public string DateStarted { get; set; }
    public string DateFinished { get; set; }
    /// <summary>Share of the run's test cases that have a result, 0 to 100.</summary>
    public double Progress { get; set; }
    public string CumulatedResultName { get; set; }
    public int TestCasesCount { get; set; }
    public string DateCreated { get; set; }
    public string UserCreated { get; set; }
    public string DateModified { get; set; }
    /// <summary>
    /// Kept apart from DateModified, so each of the two strings must be set on its own.
    /// </summary>
    public string DateModifiedAgo { get; set; }
    public string UserModified { get; set; }
}
