namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Search; // Defines the Search sub-namespace under the project's business logic

/// <summary>
/// Localized Excel column and sheet labels for general project search exports.
/// </summary>
/// <param name="SheetName">Sheet title.</param>
/// <param name="Name">Name column header.</param>
/// <param name="Type">Type column header.</param>
/// <param name="Path">Path column header.</param>
/// <param name="Id">Identifier column header.</param>
/// <param name="TableName">Table name column header.</param>
/// <param name="Link">URL / link column header.</param>
public sealed record SearchResultsExcelExportLabels(
    string SheetName,
    string Name,
    string Type,
    string Path,
    string Id,
    string TableName,
    string Link);

/// <summary>
/// Localized Excel column and sheet labels for test-run search exports.
/// </summary>
/// <param name="SheetName">Sheet title.</param>
/// <param name="TestRun">Test-run column header.</param>
/// <param name="TestCase">Test-case column header.</param>
/// <param name="Path">Path column header.</param>
/// <param name="Result">Result column header.</param>
/// <param name="Modified">Modified timestamp column header.</param>
/// <param name="Finished">Finished timestamp column header.</param>
/// <param name="Description">Description column header.</param>
/// <param name="Link">URL / link column header.</param>
public sealed record TestRunSearchResultsExcelExportLabels(
    string SheetName,
    string TestRun,
    string TestCase,
    string Path,
    string Result,
    string Modified,
    string Finished,
    string Description,
    string Link);

/// <summary>
/// Localized Excel column and sheet labels for test-case-library search exports.
/// </summary>
/// <param name="SheetName">Sheet title.</param>
/// <param name="Title">Title column header.</param>
/// <param name="Path">Path column header.</param>
/// <param name="DateCreated">Date created column header.</param>
/// <param name="UserCreated">User created column header.</param>
/// <param name="DateModified">Date modified column header.</param>
/// <param name="UserModified">User modified column header.</param>
/// <param name="Link">URL / link column header.</param>
public sealed record TestCaseLibrarySearchResultsExcelExportLabels(
    string SheetName,
    string Title,
    string Path,
    string DateCreated,
    string UserCreated,
    string DateModified,
    string UserModified,
    string Link);
