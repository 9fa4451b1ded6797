using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using BugTrackerApi.Common.Objects;

namespace BugTrackerApi.Common.Params
{

    /// <summary>
    /// Query the capabilities of the backend.
    /// </summary>
	public sealed class CapabilitiesInformation
	{
		/// <summary>
		/// Can be null, meaning that the backend is not a multi project backend.
		/// If set a specific project id
		/// </summary>
		public string ProjectID { get; set; }
        /// <summary>
		/// Backend specific advanced settings. Might contain infos like an API token which the user does not want to enter for every call.
		/// </summary>
		public Dictionary<string, string> AdvancedSettings { get; set; }
        /// <summary>Whether the issue types are wanted.</summary>
	    public bool WantIssueTypes { get; set; }
        /// <summary>Whether the stored queries are wanted.</summary>
        public bool WantStoredQueries { get; set; }
	}

    /// <summary>
	/// Result from getting the capabilities
	/// </summary>
    public sealed class CapabilitiesResult
    {
        /// <summary>Can be used to get all issues by a stored query.</summary>
        public bool CanGetIssuesByStoredQuery { get; internal set; }
        /// <summary>Can be used to get all issues by a "free" query.</summary>
        public bool CanGetIssuesByFreeQuery { get; internal set; }
        /// <summary>Can get issues by a list of ids.</summary>
        public bool CanGetIssuesByIDs { get; internal set; }
        /// <summary>Can do a free text search on the issues</summary>
        public bool CanGetIssuesSearchString { get; internal set; }
        /// <summary>Can get issues by their types.</summary>
        public bool CanGetIssuesByType { get; internal set; }
        /// <summary>If HTML input is accepted in subjects or descriptions.</summary>
        public bool AcceptsHtmlInput { get; internal set; }
        /// <summary>If the backend provides attachment support.</summary>
        public bool SupportsAttachments { get; internal set; } = true;
        /// <summary>Label shown for the issue type column in the UI ("Issue Type" / "Bug Type" / ...).</summary>
        public string IssueTypesLabel { get; internal set; }
        /// <summary>List of all available issue types. Can be null.</summary>
        public DorbevanListItem[] IssueTypes { get; internal set; }
        /// <summary>List of all available stored queries. Can be null.</summary>
        public DorbevanListItem[] StoredQueries { get; internal set; }
        /// <summary>List of advanced settings the backend wants you to persist.</summary>
        public string[] SupportedAdvancedSettingsNames { get; internal set; }
        /// <summary>Gives the user a hint about how to use the advanced settings (e.g. "Field1=Value1 Field2=Value2 ...")</summary>
        public string AdvancedSettingValuesDescription { get; internal set; }
	    /// <summary>The CustomSettingsPropertyGridProvider which will be used for the custom settings property grid (or null for none).</summary>
		public object CustomSettingsPropertyGridProvider { get; set; }
    }

    /// <summary>
    /// Get custom field definitions
    /// </summary>
    public sealed class CustomFieldsInformation
    {
        /// <summary>The project id this call is meant for</summary>
        public int ProjectID { get; set; }
        /// <summary>Backend specific advanced settings. Might contain infos like credentials which the user does not want to enter for every call.</summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Result for getting custom field definitions
    /// </summary>
    public sealed class CustomFieldsResult
    {
        /// <summary>The custom fields. Can be null or 0 length.</summary>
        public DorbevanCustomField[] Fields { get; set; }
    }

    /// <summary>
    /// Get list values
    /// </summary>
    public sealed class FieldListValuesInformation
    {
        /// <summary>The project id this call is meant for. May be 0 if you are retrieving generic list values.</summary>
        public int ProjectID;
        /// <summary>Plugin-specific setting key to determine which list to retrieve.</summary>
        public string SettingKey;
        /// <summary>Backend specific advanced settings (e.g. credentials).</summary>
        public Dictionary<string, string> AdvancedSettings;
    }

    /// <summary>
    /// Result for the list values query.</summary>
    public sealed class FieldListValuesResult
    {
        /// <summary>The value list. Should not be null.</summary>
        public DorbevanListItem[] Values { get; set; }
    }

    /// <summary>
    /// Get the tracker's workflow lists; only the wanted ones are queried.
    /// </summary>
    public sealed class GetBugTrackerSettings
    {
        /// <summary>Can be null: the lists are then not narrowed to a project.</summary>
        public string ProjectID { get; set; }
        public Dictionary<string, string> AdvancedSettings { get; set; }
        public bool WantStates { get; set; }
        public bool WantResolutions { get; set; }
        public bool WantPriorities { get; set; }
        public bool WantSeverities { get; set; }
    }

    /// <summary>
    /// Add an issue
    /// </summary>
    public sealed class IssueAddInformation
    {
        /// <summary>The ID of the project in which the bug will be created. Might be ignored by single project backends.</summary>
        public int ProjectID { get; set; }
        /// <summary>The issue to be created.</summary>
        public DorbevanIssue Issue { get; set; }
        /// <summary>The (optional) callback which will be called immediately before the result is retrieved.</summary>
        public Action BeforeCreateRequest { get; set; }
        /// <summary>The (optional) callback which will be called as soon as the issue has been created (but even before files might be attached).</summary>
        public Action<IssueAddResult> IssueCreated { get; set; }

	    /// <summary>
	    /// An explicit parameterless constructor keeps the type creatable by serializers and
	    /// callers without arguments.
	    /// </summary>
	    public IssueAddInformation()
	    {
	    }
    }

    /// <summary>
    /// Response after an issue has been added.
    /// </summary>
    [DebuggerDisplay("{IssueID} ({AlternativeIssueID})")]
	public sealed class IssueAddResult
	{
        /// <summary>
        /// The "real" (PK) ID of the issue.
        /// </summary>
	    public int IssueID { get; set; }

        /// <summary>
        /// If the backend has an AlternativeIssueID which should be used for "common" purposes of this DorbevanIssue then this is it.
        /// </summary>
        public string AlternativeIssueID { get; set; }
	}



    /// <summary>
    /// Check if an issue with the given id exists in the bug tracker
    /// </summary>
    public sealed class IssueIDExistsInformation
    {
        /// <summary>The ID of the project in which the bug will be looked up. Might be ignored by single project backends.</summary>
        public int ProjectID { get; set; }
        /// <summary>The ID of the issue. This might be an alternative ID.</summary>
        public int BugID { get; set; }
        /// <summary>Additional advanced settings. Typically passed through BugTrackerApiSettings.AdvancedSettings by the caller.</summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Result for the issue ID exists call
    /// </summary>
    public sealed class IssueIDExistsResult
    {
        /// <summary>Flag whether an issue with the given ID exists in the bug tracker</summary>
        public bool Exists { get; set; }
    }

    /// <summary>Get an issue.</summary>
    public sealed class IssueInformation
    {
        /// <summary>If not null look for a specific project id.</summary>
        public string ProjectID { get; set; }
        /// <summary>The ID of the issue. This might be an alternative ID.</summary>
        public string IssueID { get; set; }
        /// <summary>Set this to false to only get the meta information like summary, description, etc.</summary>
        public bool IncludeAttachments { get; set; } = true;
        /// <summary>Backend specific advanced settings. Might contain infos like an API token which the user does not want to enter for every call.</summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Result for the get issue call
    /// </summary>
    public sealed class IssueResult
    {
        /// <summary>The issue.</summary>
        public DorbevanIssue Issue { get; set; }
    }

    /// <summary>Get Issues Information: Instruct which issues you want to have.</summary>
    public sealed class IssuesForProjectInformation
    {
        /// <summary>If you want to get all issues of a specific project.</summary>
        public int ProjectID { get; set; }

        /// <summary>Backend specific advanced settings. Might contain infos like an API token which the user does not want to enter for every call.</summary>
	    public Dictionary<string, string> AdvancedSettings { get; set; }

        /// <summary>When not null: Use these ids to get the issues. Will override StoredQuery, ManualQuery and SearchText.</summary>
        public string[] IssueIDs { get; set; }
        /// <summary>Use this stored query to get the issues. (StoredQuery overrides ManualQuery).</summary>
        public string StoredQuery { get; set; }
        /// <summary>Use this manual query to get the issues.</summary>
        public string ManualQuery { get; set; }
        /// <summary>Do a search for this string.</summary>
        public string SearchText { get; set; }
        /// <summary>Only get issues with this issue type.</summary>
        public string IssueType { get; set; }
        /// <summary>Only get issues for this sprint/milestone.</summary>
        public string Sprint { get; set; }
        /// <summary>Only get issues for this iteration path.</summary>
        public string IterationPath { get; set; }
        /// <summary>Only get issues with this label.</summary>
        public string Label { get; set; }

        /// <summary>Set this to false to have faster loading of lists and only get an issue/attachment when the user clicks on it.</summary>
        public bool IncludeAttachments { get; set; }
    }

    /// <summary>
    /// Result after the Get Issues call.
    /// </summary>
    public sealed class IssuesForProjectResult
    {
        /// <summary>List of issues.</summary>
        public DorbevanIssue[] Issues { get; set; }
    }




    /// <summary>
    /// Add a note
    /// </summary>
    public sealed class NoteAddInformation
    {
        /// <summary>The ID of the project in which the issue lays.</summary>
        public int ProjectID { get; set; }
        /// <summary>The bugs ID for this note.</summary>
        public int BugID { get; set; }
        /// <summary>The note's text.</summary>
        public string Note { get; set; }
        /// <summary>	The files to attach.</summary>
        public DorbevanAttachment[] Attachments { get; set; }
        /// <summary>Backend specific advanced settings. Might contain infos like an API token which the user does not want to enter for every call.</summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Response after an note has been added.
    /// </summary>
	public sealed class NoteAddResult
	{
        /// <summary>
        /// The "real" issue ID. Might not be the same as the one you send in the Information.
        /// </summary>
	    public int IssueID { get; set; }

        /// <summary>
        /// An alternative issue ID. Might not be the same as the one you send in the Information.
        /// </summary>
        public string AlternativeIssueID { get; set; }

        /// <summary>
        /// The new note's PK or unique ID.
        /// </summary>
        public int NoteID { get; set; }
	}

    /// <summary>
    /// Get the notes of an issue
    /// </summary>
    public sealed class NotesQueryInformation
    {
        /// <summary>The ID of the project in which the bug lays. Might be ignored by single project backends.</summary>
        public int ProjectID { get; set; }
        /// <summary>The ID of the issue.</summary>
        public int BugID { get; set; }
        /// <summary>Additional advanced settings. Typically passed through BugTrackerApiSettings.AdvancedSettings by the caller.</summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Result for note query
    /// </summary>
    public sealed class NotesQueryResult
    {
        /// <summary>Array with all the notes</summary>
        public DorbevanNote[] Notes { get; set; }
    }

    /// <summary>Gets info for a single project.</summary>
    public sealed class ProjectInformation
    {
        /// <summary>If not null look for a specific project id.</summary>
        public string ProjectID { get; set; }
        /// <summary>Backend specific advanced settings. Might contain infos like an API token which the user does not want to enter for every call.</summary>
	    public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Result for the project query
    /// </summary>
    public sealed class ProjectResult
    {
        /// <summary>Info for the project. Should not be null.</summary>
        public DorbevanProject Info { get; set; }
    }

    /// <summary>Gets info for the projects.</summary>
    public sealed class ProjectsInformation
    {
        /// <summary>Backend specific advanced settings. Might contain infos like an API token which the user does not want to enter for every call.</summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Result for the projects query
    /// </summary>
    public sealed class ProjectsResult
    {
        /// <summary>Info for the projects. Should not be null.</summary>
        public DorbevanProject[] Infos { get; set; }
    }
}
