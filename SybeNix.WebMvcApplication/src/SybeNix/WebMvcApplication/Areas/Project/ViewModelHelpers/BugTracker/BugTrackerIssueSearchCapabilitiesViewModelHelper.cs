/*
 * Converts a bug tracker capabilities result into the response used by the issue search modal.
 * Each capability flag is copied one to one, and the issue types and stored queries are turned
 * into value/text options through ToOptions.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;

/// <summary>
/// Maps BugTracker capabilities to the issue search modal display model.
/// </summary>
public static class BugTrackerIssueSearchCapabilitiesViewModelHelper
{
    /// <summary>
    /// IsSuccess is set to true unconditionally here, and a null issue types label becomes an empty
    /// string.
    /// </summary>
    public static BugTrackerIssueSearchCapabilitiesResponse ToIssueSearchCapabilitiesViewModel(this CapabilitiesResult capabilities)
    {
        return new BugTrackerIssueSearchCapabilitiesResponse
        {
            IsSuccess = true,
            CanGetIssuesByIds = capabilities.CanGetIssuesByIDs,
            CanGetIssuesBySearchText = capabilities.CanGetIssuesSearchString,
            CanGetIssuesByManualQuery = capabilities.CanGetIssuesByFreeQuery,
            CanGetIssuesByStoredQuery = capabilities.CanGetIssuesByStoredQuery,
            CanGetIssuesByType = capabilities.CanGetIssuesByType,
            IssueTypesLabel = capabilities.IssueTypesLabel ?? string.Empty,
            IssueTypes = ToOptions(capabilities.IssueTypes),
            StoredQueries = ToOptions(capabilities.StoredQueries)
        };
    }

    /// <summary>
    /// A null sequence gives an empty list. Items whose Value and Name are both blank are dropped,
    /// and each blank side borrows the other: Value "" with Name "Bug" yields Value "Bug" and Text
    /// "Bug".
    /// </summary>
    private static List<BugTrackerIssueSearchOptionViewModel> ToOptions(IEnumerable<DorbevanListItem>? items)
    {
        return items?
            .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name))
            .Select(x => new BugTrackerIssueSearchOptionViewModel
            {
                Value = string.IsNullOrWhiteSpace(x.Value) ? (x.Name ?? string.Empty) : x.Value,
                Text = string.IsNullOrWhiteSpace(x.Name) ? (x.Value ?? string.Empty) : x.Name
            })
            .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Text))
            .ToList() ?? new List<BugTrackerIssueSearchOptionViewModel>();
    }
}
