/*
 * Builds the view models returned after bug-tracker comments (notes) are imported, together with
 * the localized summary texts shown with them. CreateSuccess maps each result item into an item
 * view model. It formats the item's date with the given culture and can attach a test-run link.
 * CreateLastResult reuses that mapping and only swaps the message for the "last import" wording.
 * CreateTestRunUrl fits the createTestRunUrl callback once its project and URL builder are bound:
 * it resolves the item's object to a test run and hands the run ID to the caller's builder. All
 * texts come from GetResource, which falls back to the resource key when no string is found.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;
using SybeNix.WebMvcApplication.Localization;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public static class BugTrackerCommentImportResponseFactory
{
    public static BugTrackerCommentImportResponseViewModel CreateSuccess(
        BugTrackerModificationResult result,
        CultureInfo culture,
        Func<BugTrackerModificationResultItem, string?>? createTestRunUrl = null)
    {
        // A null Items collection becomes an empty list, so a success response never carries null
        // Items. The "g" format gives the culture's short date plus short time. Without a
        // callback, TestRunUrl stays null.
        var items = result.Items
            ?.Select(item => new BugTrackerCommentImportItemViewModel
            {
                ObjectID = item.ObjectID,
                ObjectType = item.ObjectType,
                BugID = item.BugID,
                AlternativeBugID = item.AlternativeBugID,
                BugTrackerDate = item.BugTrackerDate.ToString("g", culture),
                BugTrackerReporter = item.BugTrackerReporter,
                BugTrackerText = item.BugTrackerText,
                TestRunUrl = createTestRunUrl?.Invoke(item),
            })
            .ToList() ?? [];

        return new BugTrackerCommentImportResponseViewModel
        {
            IsSuccess = true,
            Message = CreateSummary(result.ImportedNoteCount, culture),
            ImportedNoteCount = result.ImportedNoteCount,
            Items = items,
        };
    }

    public static BugTrackerCommentImportResponseViewModel CreateLastResult(
        BugTrackerModificationResult result,
        CultureInfo culture,
        Func<BugTrackerModificationResultItem, string?>? createTestRunUrl = null)
    {
        var response = CreateSuccess(result, culture, createTestRunUrl);
        // Only the message differs from CreateSuccess; counts and items are the same.
        response.Message = CreateLastResultSummary(result.ImportedNoteCount, culture);

        return response;
    }

    /// <summary>
    /// Only IsSuccess and Message are set; ImportedNoteCount and Items keep the view model's
    /// defaults.
    /// </summary>
    public static BugTrackerCommentImportResponseViewModel CreateError(string message)
    {
        return new BugTrackerCommentImportResponseViewModel
        {
            IsSuccess = false,
            Message = message,
        };
    }

    public static string CreateSummary(int importedNoteCount, CultureInfo culture)
    {
        // Zero and one have their own resource strings, so no plural logic is needed. Any other
        // count, including a negative one, goes to the format string as its single argument. For
        // example, 5 is formatted with the culture into the "many" text.
        return importedNoteCount switch
        {
            0 => GetResource(nameof(WebUiRes.UiBugTrackerFeedbackImportNone_Manual), culture),
            1 => GetResource(
                nameof(WebUiRes.UiBugTrackerFeedbackImportOne_Manual),
                culture),
            _ => string.Format(
                culture,
                GetResource(
                    nameof(WebUiRes.UiBugTrackerFeedbackImportManyFormat_Manual),
                    culture),
                importedNoteCount),
        };
    }

    /// <summary>
    /// Same three-way choice as CreateSummary, but it uses the "last import" resource keys.
    /// </summary>
    public static string CreateLastResultSummary(int importedNoteCount, CultureInfo culture)
    {
        return importedNoteCount switch
        {
            0 => GetResource(
                nameof(WebUiRes.UiBugTrackerLastFeedbackImportNone_Manual),
                culture),
            1 => GetResource(
                nameof(WebUiRes.UiBugTrackerLastFeedbackImportOne_Manual),
                culture),
            _ => string.Format(
                culture,
                GetResource(
                    nameof(WebUiRes.UiBugTrackerLastFeedbackImportManyFormat_Manual),
                    culture),
                importedNoteCount),
        };
    }

    public static string? CreateTestRunUrl(
        Project project,
        BugTrackerModificationResultItem item,
        Func<int, string?> createUrl)
    {
        var testRun = ResolveTestRun(project, item);
        // Null is returned when no run resolves, so createUrl is only called with an existing
        // run's ID. The test uses DBObjectBase.IsNullOrEmpty rather than a plain null check.
        return DBObjectBase.IsNullOrEmpty(testRun) ? null : createUrl(testRun!.ID);
    }

    private static TestRun? ResolveTestRun(Project project, BugTrackerModificationResultItem item)
    {
        // Items without a positive object ID or a non-blank object type are not loaded and get no
        // link.
        if (item.ObjectID <= 0 || string.IsNullOrWhiteSpace(item.ObjectType))
        {
            return null;
        }

        try
        {
            // The loaded object is cast to DBObjectBase and matched by type. A result item reaches
            // its run through its planned test case, a planned test case through its TestRun, and
            // a run is used as is. Any other type gives null.
            var dbObject = (DBObjectBase)project.LoadDynamicDBObject(item.ObjectID, item.ObjectType, false);
            return dbObject switch
            {
                PlannedTestCaseResultItem resultItem => resultItem.PlannedTestCase?.TestRun,
                PlannedTestCase plannedTestCase => plannedTestCase.TestRun,
                TestRun testRun => testRun,
                _ => null,
            };
        }
        catch
        {
            // Any exception from the load or the cast means "no link", so one bad item does not
            // fail the whole response.
            return null;
        }
    }

    private static string GetResource(string key, CultureInfo culture)
    {
        // A missing translation shows the key itself instead of null.
        return WebUiRes.ResourceManager.GetString(key, culture) ?? key;
    }
}
