/*
 * Parses a free-form search string into operator flags plus leftover search text, then keeps the
 * test runs that satisfy them. DoFilter calls splitFilterAndOperators, which uses checkHasFilter
 * to cut each recognised operator token out of the string and also removes the sort tokens.
 * Whatever text remains becomes the text filter. doesFilterMatch applies every set flag as an AND
 * condition and returns false at the first one that fails. Only after all flags pass does it test
 * the leftover text against run fields, user names and attributes, where any single hit is enough.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

/// <summary>
/// Provides filtering functions for <see cref="TestRunCollection"/>.
/// </summary>
// ReSharper disable once InconsistentNaming
public static class TestRunFilterHelper
{
    public const string FilterOperatorAll = "";
    /// <summary>
    /// Operator tokens are found case-insensitively anywhere in the filter string, but only as
    /// whole words. Each one is cut out of the string before the remaining text is used as a search
    /// term.
    /// </summary>
    public const string FilterOperatorIsOpen = "is:open";
    public const string FilterOperatorIsUnstarted = "is:unstarted";
    public const string FilterOperatorIsFinished = "is:finished";
    public const string FilterOperatorIsRunning = "is:running";
    public const string FilterOperatorIsComplete = "is:complete";
    public const string FilterOperatorIsIncomplete = "is:incomplete";
    public const string FilterOperatorIsRecent = "is:recent";
    public const string FilterOperatorHasEnvironment = "has:environment";
    public const string FilterOperatorNoEnvironment = "no:environment";
    public const string FilterOperatorHasResult = "has:result";
    public const string FilterOperatorNoResult = "no:result";
    public const string FilterOperatorHasAttachments = "has:attachments";
    public const string FilterOperatorNoAttachments = "no:attachments";
    public const string FilterOperatorProgressNone = "progress:0";
    public const string FilterOperatorProgressPartial = "progress:partial";
    public const string FilterOperatorProgressFull = "progress:100";
    public const string FilterOperatorStartedNever = "started:never";
    public const string FilterOperatorStartedLast90Days = "started:90d";
    public const string FilterOperatorStartedThisYear = "started:thisyear";
    public const string FilterOperatorFinishedNever = "finished:never";
    public const string FilterOperatorFinishedLast90Days = "finished:90d";
    public const string FilterOperatorFinishedThisYear = "finished:thisyear";
    public const string FilterOperatorCreatedLast90Days = "created:90d";
    public const string FilterOperatorCreatedThisYear = "created:thisyear";
    public const string FilterOperatorModifiedLast90Days = "modified:90d";
    public const string FilterOperatorModifiedThisYear = "modified:thisyear";
    public const string FilterOperatorValidActive = "valid:active";
    public const string FilterOperatorValidFuture = "valid:future";
    public const string FilterOperatorValidExpired = "valid:expired";
    public const string FilterOperatorValidNone = "valid:none";
    public const string FilterOperatorCreatedByMe = "user:created";
    public const string FilterOperatorModifiedByMe = "user:modified";

    /// <summary>
    /// Filters the test runs according to the specified filter.
    /// </summary>
    /// <param name="testRuns">Test runs.</param>
    /// <param name="filter">Filter.</param>
    /// <param name="currentUserSamName">Optional current user SAM account name for user filters.</param>
    /// <returns></returns>
    public static TestRunCollection DoFilter(TestRunCollection testRuns, string filter, string currentUserSamName = null)
    {
        // A null or empty collection, or a null or empty filter, returns the same instance that
        // was passed in, not a new collection. A whitespace-only filter still goes through parsing
        // and ends up as an empty SplittedFilter, so every non-null run matches.
        if (testRuns == null || testRuns.Count <= 0 || string.IsNullOrEmpty(filter))
        {
            return testRuns;
        }

        var splittedFilter = splitFilterAndOperators(filter);

        // Where is lazy, so doesFilterMatch runs only when the collection is built below. With
        // is:recent, enumeration stops at the first match.
        var filtered = testRuns.Where(tr => doesFilterMatch(tr, splittedFilter, currentUserSamName));
        // Nothing here sorts the runs, so the single run kept is the first match in the order
        // testRuns already has.
        if (splittedFilter.IsRecent)
        {
            // Only the absolute latest is to be used!
            filtered = filtered.Take(1);
        }

        var result = new TestRunCollection(filtered);

        return result;
    }

    /// <summary>
    /// Each operator group below is an independent AND condition, so contradictory operators
    /// produce no matches. For example, "is:finished is:running" excludes every run because State
    /// cannot equal both values. The free-text part is checked last and passes if any one field
    /// contains it.
    /// </summary>
    private static bool doesFilterMatch(TestRun testRun, SplittedFilter splittedFilter, string currentUserSamName)
    {
        if (testRun == null)
        {
            return false;
        }

        // IsEmpty means no flag is set and no text remains, so every non-null run is accepted
        // without further checks.
        if (splittedFilter.IsEmpty)
        {
            return true;
        }

        if (splittedFilter.IsFinished && testRun.State != TestRunState.Finished)
        {
            return false;
        }
        
        if (splittedFilter.IsRunning && testRun.State != TestRunState.Running)
        {
            return false;
        }

        if (splittedFilter.IsUnstarted && testRun.State != TestRunState.NotStarted)
        {
            return false;
        }

        // is:open excludes only finished runs, so both NotStarted and Running runs pass.
        if (splittedFilter.IsOpen && testRun.State == TestRunState.Finished)
        {
            return false;
        }

        if (splittedFilter.StartedNever || splittedFilter.StartedLast90Days || splittedFilter.StartedThisYear)
        {
            // A DateStarted equal to DateTime.MinValue counts as "no value". This is what
            // started:never tests for.
            var hasValue = testRun.DateStarted > DateTime.MinValue;
            // started:never needs the value to be missing, while started:90d and started:thisyear
            // need it present. Combining never with either of the others therefore matches
            // nothing.
            if (splittedFilter.StartedNever && hasValue)
            {
                return false;
            }

            if (splittedFilter.StartedLast90Days)
            {
                if (!hasValue)
                {
                    return false;
                }

                // The cutoff is local midnight 90 days before today. A run started at 00:00 on
                // that day passes, while one started the evening before fails.
                var cutOff = DateTime.Now.Date.AddDays(-90);
                if (testRun.DateStarted < cutOff)
                {
                    return false;
                }
            }

            if (splittedFilter.StartedThisYear)
            {
                if (!hasValue)
                {
                    return false;
                }

                // The check compares only the calendar year against the local clock, so a run
                // started late in the previous December fails in early January.
                if (testRun.DateStarted.Year != DateTime.Now.Year)
                {
                    return false;
                }
            }
        }

        if (splittedFilter.FinishedNever || splittedFilter.FinishedLast90Days || splittedFilter.FinishedThisYear)
        {
            // This mirrors the started block, using DateFinished and the finished:* operators.
            var hasValue = testRun.DateFinished > DateTime.MinValue;
            if (splittedFilter.FinishedNever && hasValue)
            {
                return false;
            }

            if (splittedFilter.FinishedLast90Days)
            {
                if (!hasValue)
                {
                    return false;
                }

                var cutOff = DateTime.Now.Date.AddDays(-90);
                if (testRun.DateFinished < cutOff)
                {
                    return false;
                }
            }

            if (splittedFilter.FinishedThisYear)
            {
                if (!hasValue)
                {
                    return false;
                }

                if (testRun.DateFinished.Year != DateTime.Now.Year)
                {
                    return false;
                }
            }
        }

        if (splittedFilter.CreatedLast90Days || splittedFilter.CreatedThisYear)
        {
            // Created and modified have no "never" operator, so a missing date fails either
            // operator at once.
            var hasValue = testRun.DateCreated > DateTime.MinValue;
            if (!hasValue)
            {
                return false;
            }

            if (splittedFilter.CreatedLast90Days)
            {
                var cutOff = DateTime.Now.Date.AddDays(-90);
                if (testRun.DateCreated < cutOff)
                {
                    return false;
                }
            }

            if (splittedFilter.CreatedThisYear)
            {
                if (testRun.DateCreated.Year != DateTime.Now.Year)
                {
                    return false;
                }
            }
        }

        if (splittedFilter.ModifiedLast90Days || splittedFilter.ModifiedThisYear)
        {
            var hasValue = testRun.DateModified > DateTime.MinValue;
            if (!hasValue)
            {
                return false;
            }

            if (splittedFilter.ModifiedLast90Days)
            {
                var cutOff = DateTime.Now.Date.AddDays(-90);
                if (testRun.DateModified < cutOff)
                {
                    return false;
                }
            }

            if (splittedFilter.ModifiedThisYear)
            {
                if (testRun.DateModified.Year != DateTime.Now.Year)
                {
                    return false;
                }
            }
        }

        if (splittedFilter.ValidActive || splittedFilter.ValidFuture || splittedFilter.ValidExpired || splittedFilter.ValidNone)
        {
            // Both bounds are cut to whole days before comparing, so the time of day in ValidFrom
            // or ValidTo has no effect.
            var today = DateTime.Now.Date;
            var validFrom = testRun.ValidFrom?.Date;
            var validTo = testRun.ValidTo?.Date;
            var hasValidity = validFrom.HasValue || validTo.HasValue;
            // Both bounds are inclusive, and a missing bound counts as open. For example,
            // ValidFrom today with no ValidTo is active but not future. A run with neither bound
            // is both active and none, so valid:active and valid:none can match together.
            var isActive = (!validFrom.HasValue || validFrom.Value <= today) && (!validTo.HasValue || validTo.Value >= today);
            var isFuture = validFrom.HasValue && validFrom.Value > today;
            var isExpired = validTo.HasValue && validTo.Value < today;
            var isNone = !hasValidity;

            if (splittedFilter.ValidActive && !isActive)
            {
                return false;
            }

            if (splittedFilter.ValidFuture && !isFuture)
            {
                return false;
            }

            if (splittedFilter.ValidExpired && !isExpired)
            {
                return false;
            }

            if (splittedFilter.ValidNone && !isNone)
            {
                return false;
            }
        }

        if (splittedFilter.CreatedByMe || splittedFilter.ModifiedByMe)
        {
            // The trimmed name is compared ordinally, ignoring case. A missing or blank current
            // user name makes both user operators exclude every run rather than ignore the
            // operator.
            currentUserSamName = currentUserSamName?.Trim();
            if (string.IsNullOrWhiteSpace(currentUserSamName))
            {
                return false;
            }

            if (splittedFilter.CreatedByMe && !string.Equals(testRun.UserSamNameCreated, currentUserSamName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (splittedFilter.ModifiedByMe && !string.Equals(testRun.UserSamNameModified, currentUserSamName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        var project = testRun.Project;
        // Runs without a project fail every operator group below that reads project data. In the
        // text search they can match only on name, title and user SAM names.
        var hasProject = project != null;

        if (splittedFilter.IsComplete || splittedFilter.IsIncomplete)
        {
            if (!hasProject)
            {
                return false;
            }

            // Whether a run counts as complete is decided entirely by
            // AreAllPlannedTestCaseResultItemsFilledForClosing. is:complete and is:incomplete are
            // its two outcomes.
            var isComplete = testRun.AreAllPlannedTestCaseResultItemsFilledForClosing();
            if (splittedFilter.IsComplete && !isComplete)
            {
                return false;
            }

            if (splittedFilter.IsIncomplete && isComplete)
            {
                return false;
            }
        }

        if (splittedFilter.HasEnvironment || splittedFilter.NoEnvironment)
        {
            // A TestEnvironmentID of zero or less counts as no environment.
            var hasEnvironment = testRun.TestEnvironmentID > 0;
            if (splittedFilter.HasEnvironment && !hasEnvironment)
            {
                return false;
            }

            if (splittedFilter.NoEnvironment && hasEnvironment)
            {
                return false;
            }
        }

        if (splittedFilter.HasResult || splittedFilter.NoResult)
        {
            if (!hasProject)
            {
                return false;
            }

            // A blank or whitespace CumulatedResultName counts as no result.
            var hasResult = !string.IsNullOrWhiteSpace(testRun.CumulatedResultName);
            if (splittedFilter.HasResult && !hasResult)
            {
                return false;
            }

            if (splittedFilter.NoResult && hasResult)
            {
                return false;
            }
        }

        if (splittedFilter.HasAttachments || splittedFilter.NoAttachments)
        {
            if (!hasProject)
            {
                return false;
            }

            var hasAttachments = TestRunAttachmentExportHelper.HasResultAttachments(testRun);
            if (splittedFilter.HasAttachments && !hasAttachments)
            {
                return false;
            }

            if (splittedFilter.NoAttachments && hasAttachments)
            {
                return false;
            }
        }

        if (splittedFilter.ProgressNone || splittedFilter.ProgressPartial || splittedFilter.ProgressFull)
        {
            if (!hasProject)
            {
                return false;
            }

            // progress is a percentage from 0 to 100. progress:partial requires it to be strictly
            // between the two ends. For example, 3 of 4 variants with results gives 75, which
            // passes partial and fails progress:0 and progress:100.
            var progress = calculateProgress(testRun);
            if (splittedFilter.ProgressNone && progress > 0)
            {
                return false;
            }

            if (splittedFilter.ProgressPartial && (progress <= 0 || progress >= 100))
            {
                return false;
            }

            if (splittedFilter.ProgressFull && progress < 100)
            {
                return false;
            }
        }

        // From here on, any field containing the remaining text is enough to accept the run.
        var filter = splittedFilter.Filter;
        if (string.IsNullOrWhiteSpace(filter))
        {
            return true;
        }

        if (testRun.Name.ContainsNoCase(filter))
        {
            return true;
        }

        if (testRun.Title.ContainsNoCase(filter))
        {
            return true;
        }

        if (hasProject && testRun.Description.ContainsNoCase(filter))
        {
            return true;
        }

        if (hasProject && testRun.FullVisualParentPath.ContainsNoCase(filter))
        {
            return true;
        }

        // A run without an environment yields null here, and the == true comparison turns that
        // null into false.
        if (hasProject && testRun.TestEnvironment?.Name.ContainsNoCase(filter) == true)
        {
            return true;
        }

        if (hasProject && testRun.CumulatedResultName.ContainsNoCase(filter))
        {
            return true;
        }

        // Attribute text is searched through the public helper, which leaves password-type
        // attributes out.
        if (hasProject && ContainsDynamicAttributeText(testRun, filter))
        {
            return true;
        }

        if (testRun.UserSamNameCreated.ContainsNoCase(filter) || testRun.UserSamNameModified.ContainsNoCase(filter))
        {
            return true;
        }

        // Both the creating and the modifying user's display names are tried.
        if (matchesUserDisplayName(testRun, true, filter) || matchesUserDisplayName(testRun, false, filter))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// createdUser selects UserCreated when true and UserModified when false. A user object that is
    /// null or reports IsNull does not match.
    /// </summary>
    private static bool matchesUserDisplayName(TestRun testRun, bool createdUser, string filter)
    {
        if (testRun.Project == null)
        {
            return false;
        }

        var userObject = createdUser ? testRun.UserCreated : testRun.UserModified;
        return userObject is { IsNull: false } && userObject.NameIntelli.ContainsNoCase(filter);
    }

    /// <summary>
    /// Checks whether the given attribute-aware object contains the resolved dynamic attributes (including global attributes).
    /// </summary>
    /// <param name="attributeAware">Attribute-aware object.</param>
    /// <param name="filter">Filter.</param>
    /// <returns><c>true</c> if one of the resolved attribute names or values contains the filter, <c>false</c> otherwise.</returns>
    public static bool ContainsDynamicAttributeText(IAttributeAware attributeAware, string filter)
    {
        // Run fields are read through CumulatedEffectiveAttributes, so the search covers the
        // resolved set of attributes rather than only those set on this object. A blank filter
        // returns false here, unlike the text step in doesFilterMatch, where a blank filter
        // accepts the run.
        if (attributeAware == null || string.IsNullOrWhiteSpace(filter))
        {
            return false;
        }

        foreach (var attribute in attributeAware.CumulatedEffectiveAttributes)
        {
            if (attribute is null)
            {
                continue;
            }

            // Password-type attributes are skipped entirely, so neither their name nor their value
            // can ever produce a match.
            if (isPasswordAttribute(attribute))
            {
                continue;
            }

            var attributeName = attribute.Name;
            var attributeValue = attribute.Value;
            if (!string.IsNullOrWhiteSpace(attributeName) && attributeName.ContainsNoCase(filter))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(attributeValue) && attributeValue.ContainsNoCase(filter))
            {
                return true;
            }
        }

        return false;
    }

    private static bool isPasswordAttribute(Attribute attribute)
    {
        // The ID and project checks come first so that AttributeStyleField is read only when both
        // are present. The && short-circuits before that dereference.
        return attribute.AttributeStyleFieldID > 0
               && attribute.Project != null
               && attribute.AttributeStyleField.FieldType == AttributeStyleFieldType.Password;
    }

    /// <summary>
    /// Returns the share of planned test case variants that have a real result, as a percentage.
    /// Both a missing project and an empty variant list return 0.
    /// </summary>
    private static double calculateProgress(TestRun testRun)
    {
        var project = testRun.Project;
        if (project == null)
        {
            return 0;
        }

        // The variants are fetched as a deep, flat list through the DB cache, with the run's
        // cumulation settings applied.
        var plannedTestCaseVariantCollection = testRun.GetAllPlannedTestCaseVariantsDeepFlat(
            new ItemGetInformation
            {
                AdHocCache = null,
                IgnoreTestRunCumulationSettings = false,
                ItemGetMethod = ItemGetMethod.DbCache
            });

        var totalCount = plannedTestCaseVariantCollection.Count;
        if (totalCount <= 0)
        {
            return 0;
        }

        var withResultCount = 0;
        foreach (var plannedTestCaseVariant in plannedTestCaseVariantCollection)
        {
            // A variant counts only if it has a result item and a result name, and that name
            // resolves through the project's TestResultManager to a result not flagged
            // IsNullOrEmptyResult.
            if (plannedTestCaseVariant.ResultItem != null && !string.IsNullOrEmpty(plannedTestCaseVariant.CumulatedResultName))
            {
                var result = project.TestResultManager.GetTestResultByName(plannedTestCaseVariant.CumulatedResultName);
                if (!result.IsNullOrEmptyResult)
                {
                    withResultCount++;
                }
            }
        }

        // For example, 2 counted out of 3 variants gives 66.67 (rounded). Because totalCount is
        // positive at this point, there is no division by zero.
        return ((double)withResultCount / (double)totalCount) * 100d;
    }

    /// <summary>
    /// Each checkHasFilter call removes its token from filter through ref, so every later call and
    /// the final Filter value see only what is left. For example, "IS:OPEN login" sets IsOpen and
    /// leaves " login", which is trimmed to "login".
    /// </summary>
    private static SplittedFilter splitFilterAndOperators(string filter)
    {
        // Operators are case-insensitive.

        var isOpen = checkHasFilter(ref filter, FilterOperatorIsOpen);
        var isUnstarted = checkHasFilter(ref filter, FilterOperatorIsUnstarted);
        var isFinished = checkHasFilter(ref filter, FilterOperatorIsFinished);
        var isRunning = checkHasFilter(ref filter, FilterOperatorIsRunning);
        var isComplete = checkHasFilter(ref filter, FilterOperatorIsComplete);
        var isIncomplete = checkHasFilter(ref filter, FilterOperatorIsIncomplete);
        var isRecent = checkHasFilter(ref filter, FilterOperatorIsRecent);
        var hasEnvironment = checkHasFilter(ref filter, FilterOperatorHasEnvironment);
        var noEnvironment = checkHasFilter(ref filter, FilterOperatorNoEnvironment);
        var hasResult = checkHasFilter(ref filter, FilterOperatorHasResult);
        var noResult = checkHasFilter(ref filter, FilterOperatorNoResult);
        var hasAttachments = checkHasFilter(ref filter, FilterOperatorHasAttachments);
        var noAttachments = checkHasFilter(ref filter, FilterOperatorNoAttachments);
        var progressNone = checkHasFilter(ref filter, FilterOperatorProgressNone);
        var progressPartial = checkHasFilter(ref filter, FilterOperatorProgressPartial);
        var progressFull = checkHasFilter(ref filter, FilterOperatorProgressFull);
        var startedNever = checkHasFilter(ref filter, FilterOperatorStartedNever);
        var startedLast90Days = checkHasFilter(ref filter, FilterOperatorStartedLast90Days);
        var startedThisYear = checkHasFilter(ref filter, FilterOperatorStartedThisYear);
        var finishedNever = checkHasFilter(ref filter, FilterOperatorFinishedNever);
        var finishedLast90Days = checkHasFilter(ref filter, FilterOperatorFinishedLast90Days);
        var finishedThisYear = checkHasFilter(ref filter, FilterOperatorFinishedThisYear);
        var createdLast90Days = checkHasFilter(ref filter, FilterOperatorCreatedLast90Days);
        var createdThisYear = checkHasFilter(ref filter, FilterOperatorCreatedThisYear);
        var modifiedLast90Days = checkHasFilter(ref filter, FilterOperatorModifiedLast90Days);
        var modifiedThisYear = checkHasFilter(ref filter, FilterOperatorModifiedThisYear);
        var validActive = checkHasFilter(ref filter, FilterOperatorValidActive);
        var validFuture = checkHasFilter(ref filter, FilterOperatorValidFuture);
        var validExpired = checkHasFilter(ref filter, FilterOperatorValidExpired);
        var validNone = checkHasFilter(ref filter, FilterOperatorValidNone);
        var createdByMe = checkHasFilter(ref filter, FilterOperatorCreatedByMe);
        var modifiedByMe = checkHasFilter(ref filter, FilterOperatorModifiedByMe);

        // Sort tokens are removed here so that a sort instruction in the same string is not
        // treated as search text.
        removeSortOperators(ref filter);

        return new SplittedFilter
        {
            IsOpen = isOpen,
            IsUnstarted = isUnstarted,
            IsFinished = isFinished,
            IsRunning = isRunning,
            IsComplete = isComplete,
            IsIncomplete = isIncomplete,
            IsRecent = isRecent,
            HasEnvironment = hasEnvironment,
            NoEnvironment = noEnvironment,
            HasResult = hasResult,
            NoResult = noResult,
            HasAttachments = hasAttachments,
            NoAttachments = noAttachments,
            ProgressNone = progressNone,
            ProgressPartial = progressPartial,
            ProgressFull = progressFull,
            StartedNever = startedNever,
            StartedLast90Days = startedLast90Days,
            StartedThisYear = startedThisYear,
            FinishedNever = finishedNever,
            FinishedLast90Days = finishedLast90Days,
            FinishedThisYear = finishedThisYear,
            CreatedLast90Days = createdLast90Days,
            CreatedThisYear = createdThisYear,
            ModifiedLast90Days = modifiedLast90Days,
            ModifiedThisYear = modifiedThisYear,
            ValidActive = validActive,
            ValidFuture = validFuture,
            ValidExpired = validExpired,
            ValidNone = validNone,
            CreatedByMe = createdByMe,
            ModifiedByMe = modifiedByMe,
            Filter = filter.Trim(),
        };
    }

    /// <summary>
    /// Every operator in TestRunSortingHelper.SortOperators is tried. The |= ensures all of them
    /// are removed even after one has already matched.
    /// </summary>
    private static bool removeSortOperators(ref string filter)
    {
        var hasSortOperator = false;

        foreach (var sortOperator in TestRunSortingHelper.SortOperators)
        {
            hasSortOperator |= checkHasFilter(ref filter, sortOperator);
        }

        return hasSortOperator;
    }

    /// <summary>
    /// Only the first whole-word occurrence is removed. If a token is repeated, the later copy
    /// stays in the text and is searched literally.
    /// </summary>
    private static bool checkHasFilter(ref string filter, string op)
    {
        // The cheap substring test skips building a Regex when the token cannot be present at all.
        if (filter.Contains(op, StringComparison.OrdinalIgnoreCase))
        {
            var cleanedOp = StringHelper.EscapeRXPattern(op);
            // The \b anchors stop a token from matching inside a longer word. For example,
            // "is:openx" does not set is:open, although the substring test above succeeds.
            var rx = new Regex(@"\b" + cleanedOp + @"\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            var match = rx.Match(filter);
            if (match.Success)
            {
                // The text on either side of the match is joined directly, without adding a
                // separator. Surrounding spaces stay and are trimmed later.
                var prefix = filter.Substring(0, match.Index);
                var postFix = filter.Substring(match.Index + match.Length);
                filter = prefix + postFix;
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Holds the parsed result of one filter string: Filter is the leftover search text, and each
    /// flag records whether its operator token was present.
    /// </summary>
    private sealed class SplittedFilter
    {
        public string Filter { get; init; }

        public bool IsOpen { get; init; }
        
        public bool IsUnstarted { get; init; }
        
        public bool IsFinished { get; init; }
        
        public bool IsRunning { get; init; }
        
        public bool IsComplete { get; init; }
        
        public bool IsIncomplete { get; init; }
        
        public bool IsRecent { get; init; }

        public bool HasEnvironment { get; init; }

        public bool NoEnvironment { get; init; }
        
        public bool HasResult { get; init; }
        
        public bool NoResult { get; init; }

        public bool HasAttachments { get; init; }

        public bool NoAttachments { get; init; }
        
        public bool ProgressNone { get; init; }
        
        public bool ProgressPartial { get; init; }
        
        public bool ProgressFull { get; init; }
        
        public bool StartedNever { get; init; }
        
        public bool StartedLast90Days { get; init; }
        
        public bool StartedThisYear { get; init; }
        
        public bool FinishedNever { get; init; }

        public bool FinishedLast90Days { get; init; }

        public bool FinishedThisYear { get; init; }

        public bool CreatedLast90Days { get; init; }

        public bool CreatedThisYear { get; init; }

        public bool ModifiedLast90Days { get; init; }

        public bool ModifiedThisYear { get; init; }

        public bool ValidActive { get; init; }

        public bool ValidFuture { get; init; }

        public bool ValidExpired { get; init; }

        public bool ValidNone { get; init; }

        public bool CreatedByMe { get; init; }

        public bool ModifiedByMe { get; init; }
        
        public bool IsEmpty
        {
            get
            {
                // True only when no text remains and no operator flag is set. The list must name
                // every flag, or a filter consisting of just the missing operator would be treated
                // as "match everything".
                return string.IsNullOrWhiteSpace(Filter)
                       && !IsOpen
                       && !IsUnstarted
                       && !IsFinished
                       && !IsRunning
                       && !IsComplete
                       && !IsIncomplete
                       && !IsRecent
                       && !HasEnvironment
                       && !NoEnvironment
                       && !HasResult
                       && !NoResult
                       && !HasAttachments
                       && !NoAttachments
                       && !ProgressNone
                       && !ProgressPartial
                       && !ProgressFull
                       && !StartedNever
                       && !StartedLast90Days
                       && !StartedThisYear
                       && !FinishedNever
                       && !FinishedLast90Days
                       && !FinishedThisYear
                       && !CreatedLast90Days
                       && !CreatedThisYear
                       && !ModifiedLast90Days
                       && !ModifiedThisYear
                       && !ValidActive
                       && !ValidFuture
                       && !ValidExpired
                       && !ValidNone
                       && !CreatedByMe
                       && !ModifiedByMe;
            }
        }
    }
}
