using BugTrackerApi.Common.Params;

namespace BugTrackerApi.Implementations;

/// <summary>
/// Interface for backends NOTE: This interface as well as the structs are "stable" and won't change (only additions).
/// </summary>
internal interface IBugTrackerApiImplementation
{
    /// <summary>
    /// Add an issue
    /// </summary>
    /// <returns>The new issue's ID</returns>
    IssueAddResult AddIssue(IssueAddInformation information);

    /// <summary>
    /// Add a note
    /// </summary>
    /// <returns>The note's ID</returns>
    NoteAddResult AddNote(NoteAddInformation information);

    /// <summary>
    /// Check if an issue with the given ID exists
    /// </summary>
    /// <returns>True if the issue with the given ID exists</returns>
    IssueIDExistsResult IssueIDExists(IssueIDExistsInformation information);

    /// <summary>
    /// Get the capabilities or features of a backend
    /// </summary>
    /// <returns>The capabilities of the backend</returns>
    CapabilitiesResult GetCapabilities(CapabilitiesInformation information);

    /// <summary>
    /// Get an issue from the bug tracker
    /// </summary>
    /// <returns>The issue and all attachments</returns>
    IssueResult GetIssue(IssueInformation information);

    /// <summary>
    /// Get the list values
    /// </summary>
    /// <returns>The corresponding values</returns>
    FieldListValuesResult GetListValues(FieldListValuesInformation information);

    /// <summary>
    /// Get (extended) information of a project
    /// </summary>
    ProjectResult GetProject(ProjectInformation information);

    /// <summary>
    /// Get (extended) information of all projects
    /// </summary>
    ProjectsResult GetProjects(ProjectsInformation information);

    /// <summary>
    /// Get all available custom field definitions.
    /// </summary>
    /// <returns>The custom field definitions with their names.</returns>
    CustomFieldsResult GetCustomFields(CustomFieldsInformation information);

    /// <summary>
    /// Get all notes for an issue.
    /// </summary>
    /// <returns>the notes.</returns>
    NotesQueryResult GetNotesForIssue(NotesQueryInformation information);

    /// <summary>
    /// Get all issues for a specific project/filter
    /// </summary>
    /// <returns>The corresponding issues</returns>
    IssuesForProjectResult GetIssuesForProject(IssuesForProjectInformation information);
}
