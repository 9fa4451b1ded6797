using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using BugTrackerApi.Internals;

namespace BugTrackerApi.Common.Objects
{
    /// <summary>
    /// Attachment
    /// </summary>
    public sealed class DorbevanAttachment
    {
        /// <summary>
        /// File name. Should not be null
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// File content. Should not be null
        /// </summary>
        public byte[] FileContent { get; set; }
        /// <summary>
        /// Additional backend specific settings. Typically passed through BugTrackerApiSettings.AdvancedSettings by the caller.
        /// </summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// Workflow lists of a tracker. A list not asked for is null; a list the tracker lacks is empty.
    /// </summary>
    public sealed class DorbevanBugTrackerSettings
    {
        public DorbevanListItem[] States { get; set; }
        public DorbevanListItem[] Resolutions { get; set; }
        public DorbevanListItem[] Priorities { get; set; }
        public DorbevanListItem[] Severities { get; set; }
    }

    /// <summary>
    /// Custom field (as defined on "project level")
    /// </summary>
    [DebuggerDisplay("{Name} = {Value}")]
    public sealed class DorbevanCustomField
    {
        /// <summary>
        /// Field name. Can not be null.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Field value. Can not be null.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Field type. Might be ignored by the backend.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Additional backend specific settings. Typically passed through BugTrackerApiSettings.AdvancedSettings by the caller.
        /// </summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// The issue
    /// </summary>
    public sealed class DorbevanIssue
    {
        /// <summary>
        /// The "real" (PK) ID of the issue.
        /// </summary>
        public string IssueID { get; set; }

        /// <summary>
        /// If the backend has an AlternativeIssueID which should be used for "common" purposes of this DorbevanIssue then this is it.
        /// </summary>
        public string AlternativeIssueID { get; set; }

        /// <summary>
        /// A short summary or title of the issue.
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// A description of the issue.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The list of attachments. Should not be null.
        /// </summary>
        public DorbevanAttachment[] Attachments { get; set; }

        /// <summary>
        /// Backend specific advanced settings. Might contain infos like an API token which the user does not want to enter for every call.
        /// </summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }

        /// <summary>
        /// The issue type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The issue state.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// UTC timestamp (as defined by the tracker) of last modification.
        /// </summary>
        public DateTimeOffset? UpdatedUtc { get; set; }

        /// <summary>
        /// Parent issue ID. To be used for changing the parent.
        /// </summary>
        public string ParentIssueID { get; set; }

        /// <summary>
        /// Project of the issue. Set when you get a "cross" project issue.
        /// </summary>
        public string SourceProjectID { get; set; }

        /// <summary>
        /// Custom fields. Might contain NULL values.
        /// </summary>
        public DorbevanIssueField[] Fields { get; set; }
    }

    /// <summary>
    /// Object manipulation helpers for DorbevanIssue
    /// </summary>
    public static class DorbevanIssueExtensions
    {
        /// <summary>
        /// Get issue ID from this issue
        /// </summary>
        /// <returns>The issue identifier.</returns>
        public static string GetIssueIDIntelligent(this DorbevanIssue issue)
        {
            // A null issue yields null instead of throwing.
            if (issue == null) return null;

	        // A non-blank alternative id wins; otherwise the primary id is used as given, and a
	        // null IssueID throws here.
	        return !string.IsNullOrWhiteSpace(issue.AlternativeIssueID)
	            ? issue.AlternativeIssueID
	            : issue.IssueID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the field by field name.
        /// </summary>
        /// <returns>The field by name.</returns>
        public static DorbevanIssueField GetFieldByName(this DorbevanIssue issue, string fieldName)
        {
            // A null field list or empty name returns null rather than throwing.
            if (issue?.Fields == null || string.IsNullOrEmpty(fieldName)) return null;

            // Names are compared case-insensitively, and the first match wins when names repeat.
            return issue.Fields.FirstOrDefault(field => String.Equals(fieldName, field.Name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns the value of the field but won't throw an exception (null will be returned)
        /// </summary>
        /// <returns>The value or null.</returns>
        /// <param name="issueField">The field.</param>
        public static string SafeGetValue(this DorbevanIssueField issueField)
        {
            return issueField?.Value;
        }
    }


    /// <summary>
    /// Field of an issue
    /// </summary>
    [DebuggerDisplay("[{ID}] {Name} = {Value} (Type = {Type})")]
    public sealed class DorbevanIssueField
    {
        /// <summary>
        /// The PK of the field. Is "safe" with regards to language changes / character set changes.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The type of the field. Might be null.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Name of the field. Will be translated/localized.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Internal 'raw' representation of the value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Return contents of 'Value' member as a string array (array of 1) or treat 'Value' as a set of DORBEVAN array elements.
        /// </summary>
        public string[] SimpleValueArray
        {
            // This is a view over Value, so reading and writing it round-trips through the same
            // string and replaces any previous content.
            get => BugTrackerHelper.GetStringArray(Value);
            set => Value = BugTrackerHelper.PutStringArray(value);
        }

        /// <summary>
        /// Treat 'Value' member as a set of tuple elements.
        /// </summary>
        public Tuple<string, string>[] PairValueArray
        {
            // Setting this replaces Value entirely, so a field cannot hold a simple array and a
            // pair array at once.
            get => BugTrackerHelper.GetStringPairArray(Value);
            set => Value = BugTrackerHelper.PutStringPairArray(value);
        }

        /// <summary>
        /// Is this a regular DORBEVAN value (neither a value array nor a pair array)?
        /// </summary>
	    public bool IsValue => !IsValueArray && !IsPairArray;

        /// <summary>
        /// Could this be a DORBEVAN value array (as opposed to a regular DORBEVAN value or a pair array)?
        /// </summary>
        public bool IsValueArray => BugTrackerHelper.IsStringArray(Value);

        /// <summary>
        /// Is this a DORBEVAN value pair array?
        /// </summary>
        public bool IsPairArray => BugTrackerHelper.IsStringPairArray(Value);

        /// <summary>
        /// Additional backend specific settings. Typically passed through BugTrackerApiSettings.AdvancedSettings by the caller.
        /// </summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }
    }

    /// <summary>
    /// List item
    /// </summary>
    [DebuggerDisplay("{Name} = {Value}")]
    public sealed class DorbevanListItem
    {
        /// <summary>
        /// Item name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Item value
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Note
    /// </summary>
    public sealed class DorbevanNote
    {
        /// <summary>
        /// The note type. Maybe null.
        /// </summary>
        public string NoteType { get; set; }

        /// <summary>
        /// Which issue does this belong to?
        /// </summary>
        public int BugID { get; set; }

        /// <summary>
        /// The note text.
        /// </summary>
        public string NoteText { get; set; }

        /// <summary>
        /// The note's date. Must be a UTC date.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// The note's ID. Must be set. If not supported by the backend, the following form should be used: "[yyyy-MM-dd hh:mm:ss]-ReporterUserName".
		/// The parameter "string.Format("{0:s}", Date.ToLocalTime()) + "-" + ReporterUserName" should be used to calculate it when it's not directly supported by the backend.
        /// </summary>
        public string NoteID { get; set; }

        #region "Reporter information" (might not be set by all backends).

        /// <summary>
        /// User name of the reporter of this note. NOT REAL NAME.
        /// </summary>
        public string ReporterName { get; set; }

        /// <summary>
        /// Real user name of the reporter of this note. NOT USER NAME.
        /// </summary>
        public string ReporterRealName { get; set; }

        /// <summary>
        /// The reporter's email address.
        /// </summary>
        public string ReporterEMail { get; set; }

        #endregion
    }

    /// <summary>
    /// Information about a project
    /// </summary>
    [DebuggerDisplay("{Name} = {Value}")]
	public sealed class DorbevanProject
	{
        /// <summary>
        /// Name of the project. Can not be null.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ID of the project. Can not be null.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Web url of the project.
        /// </summary>
        public string WebUrl { get; set; }

        /// <summary>
        /// Convert 'Value' to an integer. Only applicable if 'Value' is really a number.
        /// </summary>
        public int ValueAsInt => ConvertHelper.ToInt32(Value);

		/// <summary>Returns the project's name.</summary>
		/// <returns>Project's name.</returns>
		public override string ToString() { return Name; }
	}
}
