using System.Globalization;
using System.Text;
using BugTrackerApi.Common.Objects;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public static class BugTrackerItemViewModelHelper
{
    /// <summary>A linked issue; the ticket link comes from the project's bug tracker module.</summary>
    public static BugTrackerItemViewModel ToViewModel(this BugTrackerItem item, Project project, User user)
    {
        return new BugTrackerItemViewModel
        {
            ID = item.ID,
            IssueID = item.IssueID,
            AlternativeIssueID = item.AlternativeIssueID,
            IssueDisplayId = item.AlternativeIssueIDIntelligent,
            State = item.State,
            Name = item.Title,
            BugTicketUrl = project.Context.Host.BugTrackerModule?.GetBugTicketUrl(item.IssueID, item.AlternativeIssueID, item.OwnerObject),
            DateCreated = item.DateCreated.ToString(CultureInfo.CurrentCulture),
            UserSamNameCreated = item.UserCreated?.SamName
        };
    }

    /// <summary>A field of the form entering a new issue; attribute placeholders in its default are filled from the owner.</summary>
    public static BugTrackerItemViewModel ToViewModel(ConfigureBugEnteringFieldInfo field, IBugTrackerAware owner)
    {
        return new BugTrackerItemViewModel
        {
            FieldType = field.FieldType,
            Name = field.Name,
            NameForCode = MakeNameForCode(field.Name, false),
            DefaultValue = AdvancedSettingsHelper.ReplaceAttributePlaceholders(field.DefaultValue ?? string.Empty, owner) ?? string.Empty,
            InputRequired = field.InputRequired,
            IsReadOnly = field.IsReadOnly,
            ListValues = field.ListValues ?? []
        };
    }

    /// <summary>The issue's own fields as name and value pairs, in the tracker's order.</summary>
    public static List<BugTrackerIssueDetailViewModel> ToDetailViewModels(DorbevanIssue issue) =>
        (issue.Fields ?? [])
            .Where(field => !string.IsNullOrWhiteSpace(field.Name))
            .Select(field => new BugTrackerIssueDetailViewModel { Name = field.Name, Value = field.SafeGetValue() ?? string.Empty })
            .ToList();

    /// <summary>
    /// A form key made of the name's letters and digits, e.g. "Found in version" gives "Foundinversion"; a leading
    /// digit gets an underscore. With <paramref name="lowerFirst"/> the first letter is made lower case.
    /// </summary>
    public static string MakeNameForCode(string name, bool lowerFirst)
    {
        var builder = new StringBuilder();
        foreach (char c in name ?? string.Empty)
        {
            if (char.IsLetterOrDigit(c))
                builder.Append(c);
        }
        if (builder.Length > 0 && char.IsDigit(builder[0]))
            builder.Insert(0, '_');
        if (lowerFirst && builder.Length > 0)
            builder[0] = char.ToLowerInvariant(builder[0]);
        return builder.ToString();
    }

    /// <summary>
    /// With retest notes on (tracker notes or a GitHub target), links without a positive issue number are marked:
    /// no note can go to them.
    /// </summary>
    public static List<BugTrackerItemViewModel> WithRetestNoteWarnings(this List<BugTrackerItemViewModel> items, Project project)
    {
        bool notes = project.Settings.TestResultTrackerNotesEnabled || !string.IsNullOrEmpty(project.Settings.GitHubRetestNotesTarget);
        foreach (var item in items)
            item.HasRetestNoteWarning = notes && item.IssueID <= 0;
        return items;
    }
}
