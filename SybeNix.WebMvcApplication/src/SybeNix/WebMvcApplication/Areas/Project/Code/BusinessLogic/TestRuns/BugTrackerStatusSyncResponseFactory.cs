/*
 * Turns bug-tracker status refresh results into the status-sync response view model, with a
 * localized summary of the counts. Three CreateSuccess overloads exist. A refresh-all result is
 * cast to the refresh-one type and handled by that overload. A defect batch result has its error
 * codes turned into messages through DefectWorkflowWebSupport.FailureMessage. Both success paths
 * pass the same four counts to CreateSummary, and CreateError builds a failed response carrying
 * only a message.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;
using SybeNix.WebMvcApplication.Localization;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public static class BugTrackerStatusSyncResponseFactory
{
    public static BugTrackerStatusSyncResponseViewModel CreateSuccess(
        BugTrackerRefreshAllResult result,
        CultureInfo culture)
    {
        // The refresh-all result is converted to BugTrackerRefreshOneResult, so it gets exactly
        // the same mapping and summary as a single refresh.
        return CreateSuccess((BugTrackerRefreshOneResult)result, culture);
    }

    public static BugTrackerStatusSyncResponseViewModel CreateSuccess(
        DefectStatusBatchResult result,
        CultureInfo culture)
    {
        // Here ErrorCount is the length of the Errors list. Each error is shown by its display ID
        // and a message chosen from its code, with the not-found text passed as both text
        // arguments.
        return new BugTrackerStatusSyncResponseViewModel
        {
            IsSuccess = true,
            Message = CreateSummary(
                result.Count,
                result.ChangedCount,
                result.UnchangedCount,
                result.Errors.Count,
                culture),
            Count = result.Count,
            ChangedCount = result.ChangedCount,
            UnchangedCount = result.UnchangedCount,
            ErrorCount = result.Errors.Count,
            Errors = result.Errors
                .Select(error => new BugTrackerStatusSyncErrorViewModel
                {
                    ElementInfo = error.DisplayId,
                    ErrorSummary = DefectWorkflowWebSupport.FailureMessage(
                        error.Code,
                        WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299,
                        WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299),
                })
                .ToList(),
        };
    }

    public static BugTrackerStatusSyncResponseViewModel CreateSuccess(
        BugTrackerRefreshOneResult result,
        CultureInfo culture)
    {
        // A null Errors collection becomes an empty list. ErrorCount still comes from
        // result.ErrorCount, not from this list's length.
        var errors = result.Errors
            ?.Select(error => new BugTrackerStatusSyncErrorViewModel
            {
                ElementInfo = error.ElementInfo,
                ErrorSummary = error.ErrorSummary,
            })
            .ToList() ?? [];

        return new BugTrackerStatusSyncResponseViewModel
        {
            IsSuccess = true,
            Message = CreateSummary(
                result.Count,
                result.ChangedCount,
                result.UnchangedCount,
                result.ErrorCount,
                culture),
            Count = result.Count,
            ChangedCount = result.ChangedCount,
            UnchangedCount = result.UnchangedCount,
            ErrorCount = result.ErrorCount,
            Errors = errors,
        };
    }

    /// <summary>
    /// Only IsSuccess and Message are set; the counts and Errors keep the view model's defaults.
    /// </summary>
    public static BugTrackerStatusSyncResponseViewModel CreateError(string message)
    {
        return new BugTrackerStatusSyncResponseViewModel
        {
            IsSuccess = false,
            Message = message,
        };
    }

    public static string CreateSummary(
        int count,
        int changedCount,
        int unchangedCount,
        int errorCount,
        CultureInfo culture)
    {
        // A count of zero or less shows only the no-entries text. Otherwise the format string gets
        // count, changed, unchanged and error counts in that order. For example, 10, 3, 6, 1
        // become arguments {0} to {3}.
        return count > 0
            ? string.Format(
                culture,
                GetResource(nameof(WebUiRes.UiBugTrackerStatusRefreshedFormat_Manual), culture),
                count,
                changedCount,
                unchangedCount,
                errorCount)
            : GetResource(nameof(WebUiRes.UiBugTrackerNoEntriesFound_Manual), culture);
    }

    private static string GetResource(string key, CultureInfo culture)
    {
        // A missing translation shows the key itself instead of null.
        return WebUiRes.ResourceManager.GetString(key, culture) ?? key;
    }
}
