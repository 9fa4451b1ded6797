/*
 * Exposes the Retest_ entries of WorkflowText under shorter names. Each property is
 * expression-bodied, so every access reads WorkflowText again instead of holding a cached string.
 * Only Count combines a text with a value.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

public static class RetestLocalization
{
    public static string Title => WorkflowText.Retest_Title;

    public static string Reference => WorkflowText.Retest_Reference;

    public static string NoReference => WorkflowText.Retest_NoReference;

    public static string ReferenceHint => WorkflowText.Retest_ReferenceHint;

    public static string Analyze => WorkflowText.Retest_Analyze;

    public static string Reasons => WorkflowText.Retest_Reasons;

    public static string PreviousResult => WorkflowText.Retest_PreviousResult;

    public static string Recommended => WorkflowText.Retest_Recommended;

    public static string Failed => WorkflowText.Retest_Failed;

    public static string Unchanged => WorkflowText.Retest_Unchanged;

    public static string Validate => WorkflowText.Retest_Validate;

    public static string Continue => WorkflowText.Retest_Continue;

    public static string Sync => WorkflowText.Retest_Sync;

    public static string Outdated => WorkflowText.Retest_Outdated;

    public static string AcceptOld => WorkflowText.Retest_AcceptOld;

    public static string Expired => WorkflowText.Retest_Expired;

    public static string Invalid => WorkflowText.Retest_Invalid;

    public static string ReleaseContextInvalid => WorkflowText.Retest_ReleaseContextInvalid;

    public static string Required => WorkflowText.Retest_Required;

    public static string Search => WorkflowText.Retest_Search;

    public static string UnavailableSource => WorkflowText.Retest_UnavailableSource;

    /// <summary>
    /// SelectionCount returns its text as stored. Unlike Count, no value is inserted into it.
    /// </summary>
    public static string SelectionCount => WorkflowText.Retest_SelectionCount;

    /// <summary>
    /// The text comes from WorkflowText, but the number is formatted with CurrentCulture rather
    /// than the UI culture. If the text has a {0} placeholder, Count(3) puts "3" in its place. A
    /// text without a placeholder ignores the count, and a text with an index above 0 throws
    /// FormatException.
    /// </summary>
    public static string Count(int count) => string.Format(CultureInfo.CurrentCulture, WorkflowText.Retest_Count, count);

    public static string Provenance => WorkflowText.Retest_Provenance;

    public static string OldTemplateRun => WorkflowText.Retest_OldTemplateRun;
}
