namespace SybeNix.WebMvcApplication.Localization;


/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
public class ChangeImpactRes {

    public static global::System.Globalization.CultureInfo Culture { get; set; }

    public static string Title => ResourceManager.GetString("Title", Culture);

    public static string Lead => ResourceManager.GetString("Lead", Culture);

    public static string Back => ResourceManager.GetString("Back", Culture);

    public static string SourceType => ResourceManager.GetString("SourceType", Culture);

    public static string requirement => ResourceManager.GetString("requirement", Culture);

    public static string reusable_step => ResourceManager.GetString("reusable_step", Culture);

    public static string Source => ResourceManager.GetString("Source", Culture);

    public static string ChooseSource => ResourceManager.GetString("ChooseSource", Culture);

    public static string BaselineLabel => ResourceManager.GetString("BaselineLabel", Culture);

    public static string NoBaseline => ResourceManager.GetString("NoBaseline", Culture);

    public static string Apply => ResourceManager.GetString("Apply", Culture);

    public static string Scope => ResourceManager.GetString("Scope", Culture);

    public static string ScopeNotice => ResourceManager.GetString("ScopeNotice", Culture);

    public static string EmptyStart => ResourceManager.GetString("EmptyStart", Culture);

    public static string Empty => ResourceManager.GetString("Empty", Culture);

    public static string Invalid => ResourceManager.GetString("Invalid", Culture);

    public static string Unavailable => ResourceManager.GetString("Unavailable", Culture);

    public static string Unknown => ResourceManager.GetString("Unknown", Culture);

    public static string Archived => ResourceManager.GetString("Archived", Culture);

    public static string Revision => ResourceManager.GetString("Revision", Culture);

    public static string CurrentRevision => ResourceManager.GetString("CurrentRevision", Culture);

    public static string OlderRevision => ResourceManager.GetString("OlderRevision", Culture);

    public static string RevisionNotice => ResourceManager.GetString("RevisionNotice", Culture);

    public static string not_compared => ResourceManager.GetString("not_compared", Culture);

    public static string changed => ResourceManager.GetString("changed", Culture);

    public static string unchanged => ResourceManager.GetString("unchanged", Culture);

    public static string not_in_baseline => ResourceManager.GetString("not_in_baseline", Culture);

    public static string revision_pins => ResourceManager.GetString("revision_pins", Culture);

    public static string RequirementNotice => ResourceManager.GetString("RequirementNotice", Culture);

    public static string Context => ResourceManager.GetString("Context", Culture);

    public static string AllContexts => ResourceManager.GetString("AllContexts", Culture);

    public static string library => ResourceManager.GetString("library", Culture);

    public static string template => ResourceManager.GetString("template", Culture);

    public static string open_run => ResourceManager.GetString("open_run", Culture);

    public static string open_retest => ResourceManager.GetString("open_retest", Culture);

    public static string Search => ResourceManager.GetString("Search", Culture);

    public static string Filter => ResourceManager.GetString("Filter", Culture);

    public static string Case => ResourceManager.GetString("Case", Culture);

    public static string PlanRun => ResourceManager.GetString("PlanRun", Culture);

    public static string Relationship => ResourceManager.GetString("Relationship", Culture);

    public static string UsedContent => ResourceManager.GetString("UsedContent", Culture);

    public static string UsedRevision => ResourceManager.GetString("UsedRevision", Culture);

    public static string Steps => ResourceManager.GetString("Steps", Culture);

    public static string Expected => ResourceManager.GetString("Expected", Culture);

    public static string Inherited => ResourceManager.GetString("Inherited", Culture);

    public static string Frozen => ResourceManager.GetString("Frozen", Culture);

    public static string Open => ResourceManager.GetString("Open", Culture);

    public static string current => ResourceManager.GetString("current", Culture);

    public static string baseline => ResourceManager.GetString("baseline", Culture);

    public static string current_and_baseline => ResourceManager.GetString("current_and_baseline", Culture);

    public static string direct_current => ResourceManager.GetString("direct_current", Culture);

    public static string through_library_current => ResourceManager.GetString("through_library_current", Culture);

    public static string through_library_baseline => ResourceManager.GetString("through_library_baseline", Culture);

    public static string through_library_current_and_baseline => ResourceManager.GetString("through_library_current_and_baseline", Culture);

    public static string snapshot => ResourceManager.GetString("snapshot", Culture);

    public static string Page => ResourceManager.GetString("Page", Culture);

    public static string Previous => ResourceManager.GetString("Previous", Culture);

    public static string Next => ResourceManager.GetString("Next", Culture);

    public static string PageSort => ResourceManager.GetString("PageSort", Culture);

    public static string Captured => ResourceManager.GetString("Captured", Culture);

    public static string LookupError => ResourceManager.GetString("LookupError", Culture);

    public static string NeedSource => ResourceManager.GetString("NeedSource", Culture);

    public ChangeImpactRes() {
    }

    public static global::System.Resources.ResourceManager ResourceManager { get; } =
        new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.ChangeImpactRes", typeof(ChangeImpactRes).Assembly);
}
