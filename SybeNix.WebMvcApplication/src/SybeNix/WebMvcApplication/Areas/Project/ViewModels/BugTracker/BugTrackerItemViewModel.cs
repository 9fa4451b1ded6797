using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

/// <summary>
/// One row of a bug tracker section: either an issue linked to the element or a field of the form that enters
/// a new issue (FieldType, Name, NameForCode, DefaultValue …).
/// </summary>
public sealed class BugTrackerItemViewModel
{
    public FieldType FieldType { get; set; }
    public string Name { get; set; }
    public string NameForCode { get; set; }
    public string DefaultValue { get; set; }
    public bool InputRequired { get; set; }
    public bool IsReadOnly { get; set; }
    public string[] ListValues { get; set; } = [];

    public int ID { get; set; }
    public int IssueID { get; set; }
    public string AlternativeIssueID { get; set; }
    public string IssueDisplayId { get; set; }
    public string State { get; set; }
    public string BugTicketUrl { get; set; }
    public string DateCreated { get; set; }
    public string UserSamNameCreated { get; set; }

    /// <summary>Retest notes are on, but this link has no ticket number a note could go to.</summary>
    public bool HasRetestNoteWarning { get; set; }
}
