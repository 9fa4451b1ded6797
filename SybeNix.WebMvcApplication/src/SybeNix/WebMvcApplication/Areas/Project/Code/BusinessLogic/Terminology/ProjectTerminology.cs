using System; // Provides base types such as ArgumentNullException and StringComparison
using SybeNix.WebMvcApplication.Localization; // Provides compile-time typed resource classes for all web application UI strings

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology; // Defines the Terminology sub-namespace under the project's business logic

/// <summary>
/// Describes the resolved user-facing terminology of one project/current workspace.
/// For example, projects may use "Workbook" instead of "Ralvenor-Bench", "Test library" instead of
/// "Test unit library" and "Requirements" instead of "Req Nodes".
/// </summary>
/// <param name="PlanningAndExecution">The term used for test plans and test-plan execution.</param>
/// <param name="TestLibrary">The term used for the test-unit library.</param>
/// <param name="Requirements">The term used for requirement nodes.</param>
/// <param name="Workbook">The term used for Ralvenor-Bench / Workbook artifacts.</param>
public sealed record ProjectTerminology( // Defines the ProjectTerminology record type
    string PlanningAndExecution, // Public property PlanningAndExecution of type string
    string TestLibrary, // Public property TestLibrary of type string
    string Requirements, // Public property Requirements of type string
    string Workbook)
{
    /// <summary>
    /// Creates project terminology from one loaded project.
    /// </summary>
    /// <param name="project">The project whose configured terminology names should be resolved.</param>
    /// <returns>The normalized terminology of the project, with localized defaults for unset names.</returns>
    public static ProjectTerminology Create(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project) // Defines the Create static method that accepts project and returns ProjectTerminology
    {
        // Checked before the settings are read, so a null project fails with ArgumentNullException
        // naming the parameter instead of a NullReferenceException on the Settings access.
        ArgumentNullException.ThrowIfNull(project);

        // Each configured root name is normalized by Resolve, so a project that leaves a name
        // blank falls back to the localized default for the current UI culture.
        return Create(
            project.Settings.TestPlanRootNodeName,
            project.Settings.TestUnitRootNodeName,
            project.Settings.ReqRootNodeName,
            project.Settings.WorkbookNodeName);
    }

    /// <summary>
    /// Creates project terminology from the configured root/artifact names.
    /// Blank values keep the hard-wired localized defaults.
    /// </summary>
    /// <param name="testPlanRootNodeName">Configured root name for test plans / test-plan execution.</param>
    /// <param name="testUnitRootNodeName">Configured root name for test-unit libraries.</param>
    /// <param name="reqRootNodeName">Configured root name for requirement nodes.</param>
    /// <param name="workbookNodeName">Configured workbook/Ralvenor-Bench name.</param>
    /// <returns>The normalized terminology, with localized defaults for blank configured values.</returns>
    public static ProjectTerminology Create( // Defines the Create static method that accepts testPlanRootNodeName and testUnitRootNodeName and reqRootNodeName and workbookNodeName and returns ProjectTerminology
        string testPlanRootNodeName,
        string testUnitRootNodeName,
        string reqRootNodeName,
        string workbookNodeName)
    {
        // Argument order must follow the record's positional parameters: planning and execution,
        // test library, requirements, workbook. Swapping two Resolve calls compiles silently
        // because all four are strings.
        return new(
            Resolve(testPlanRootNodeName, WebUiRes.UiPlanningExecution_Manual), // Creates a new ProjectTerminology from the resolved test plan/execution term
            Resolve(testUnitRootNodeName, WebUiRes.UiTestLibrary_2B8EE941), // Passes the resolved test library term as the second argument
            Resolve(reqRootNodeName, WebUiRes.UiRequirements_E1BB1EEC), // Passes the resolved requirements term as the third argument
            Resolve(workbookNodeName, WebUiRes.UiWorkbook_Manual)); // Passes the resolved workbook term as the fourth argument
    }

    /// <summary>
    /// Resolves the localized title for one application-owned search root category.
    /// </summary>
    /// <param name="category">The search category key.</param>
    /// <param name="projectName">The trimmed current project display name.</param>
    /// <returns>The localized root title when the category is application-owned; otherwise the requested category text.</returns>
    public string ResolveRootCategoryTitle(string category, string projectName) // Defines the ResolveRootCategoryTitle public method that accepts category and projectName and returns string
    { // Opens the method body bracket
        // Category keys are matched ignoring case, so "project" and "PROJECT" both take this
        // branch. The order of the checks does not matter because each compares against a distinct
        // literal.
        if (string.Equals(category, "Project", StringComparison.OrdinalIgnoreCase)) // Checks whether the category is the project category
        { // Opens the if block
            // The project category shows the caller's project name rather than a terminology term;
            // a null name gives an empty title instead of throwing.
            return projectName?.Trim() ?? string.Empty; // Returns trimmed project name or empty string if null
        } // Closes the previous block

        // Each application-owned root key maps to the term resolved when this record was created,
        // so a project's renamed areas appear in search category titles.
        if (string.Equals(category, "TestUnitRoot", StringComparison.OrdinalIgnoreCase)) // Checks whether the category is the test-unit root
        { // Opens the if block
            return TestLibrary; // Returns the resolved TestLibrary terminology name
        } // Closes the previous block

        if (string.Equals(category, "TestPlanRoot", StringComparison.OrdinalIgnoreCase)) // Checks whether the category is the test-plan root
        { // Opens the if block
            return PlanningAndExecution; // Returns the resolved PlanningAndExecution terminology name
        } // Closes the previous block

        if (string.Equals(category, "ReqRoot", StringComparison.OrdinalIgnoreCase)) // Checks whether the category is the requirements root
        { // Opens the if block
            return Requirements; // Returns the resolved Requirements terminology name
        } // Closes the previous block

        if (string.Equals(category, "Workbook", StringComparison.OrdinalIgnoreCase)) // Checks whether the category is the workbook
        { // Opens the if block
            return Workbook; // Returns the resolved Workbook terminology name
        } // Closes the previous block

        // Categories not owned by the application pass through as their own trimmed text, and a
        // null category yields an empty string, so this method never returns null.
        return category?.Trim() ?? string.Empty; // Returns the trimmed category or empty string if null
    } // Closes the ResolveRootCategoryTitle method bracket

    /// <summary>
    /// Returns the configured name trimmed when it has any non-whitespace character; null, empty or
    /// whitespace-only names yield the localized fallback, so every property of the record is set
    /// to a non-blank value as long as the fallback is non-blank. For example, "  Workbook  "
    /// becomes "Workbook", while "   " gives the fallback.
    /// </summary>
    private static string Resolve(string configuredName, string fallback) // Defines the Resolve static method that accepts configuredName and fallback and returns string
    { // Opens the method body bracket
        // IsNullOrWhiteSpace is used rather than a null check so that names entered as only spaces
        // count as unset.
        if (!string.IsNullOrWhiteSpace(configuredName)) // Checks whether a configured name is set
        { // Opens the if block
            return configuredName.Trim(); // Returns the trimmed configured name
        } // Closes the previous block

        return fallback; // Returns the localized fallback string
    } // Closes the Resolve method bracket
} // Closes the ProjectTerminology record block
