/*
 * Exposes the glossary screens' display text as static members, each returning a WorkflowText
 * resource string, so views and controllers take labels, messages and formatted phrases from one
 * place. Plain properties return the resource unchanged, while PreviewCreate, PreviewUpdate,
 * ImportSummary and Version insert one argument into a resource template with string.Format under
 * CultureInfo.CurrentUICulture. KindName maps each ProjectGlossaryTermKind to its own label. The
 * class keeps no state and needs no particular order of calls.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Thin facade over WorkflowText so glossary views bind to short names; each property reads the
/// resource at call time, so it follows the UI culture of the current request.
/// </summary>
public static class ProjectGlossaryLocalization
{
    /// <summary>
    /// Each member is an expression body, so it is evaluated on every read; caching a value in a
    /// static field here would freeze the language of whichever request read it first.
    /// </summary>
    public static string Title => WorkflowText.ProjectGlossary_Title;
    /// <summary>
    /// GlobalTitle and GlobalIntro are separate resources beside Title and Intro, so headings for
    /// the global and per-project lists can be worded independently.
    /// </summary>
    public static string GlobalTitle => WorkflowText.ProjectGlossary_GlobalTitle;
    public static string GlobalIntro => WorkflowText.ProjectGlossary_GlobalIntro;
    public static string Manage => WorkflowText.ProjectGlossary_Manage;
    public static string BackToAiAdmin => WorkflowText.ProjectGlossary_BackToAiAdmin;
    public static string Intro => WorkflowText.ProjectGlossary_Intro;
    public static string Back => WorkflowText.ProjectGlossary_Back;
    public static string New => WorkflowText.ProjectGlossary_New;
    /// <summary>
    /// Empty and EmptyGlobal are distinct keys, letting the empty-list message differ between the
    /// two scopes.
    /// </summary>
    public static string Empty => WorkflowText.ProjectGlossary_Empty;
    public static string EmptyGlobal => WorkflowText.ProjectGlossary_EmptyGlobal;
    public static string EditorIntro => WorkflowText.ProjectGlossary_EditorIntro;
    public static string Alias => WorkflowText.ProjectGlossary_Alias;
    public static string Canonical => WorkflowText.ProjectGlossary_Canonical;
    public static string Description => WorkflowText.ProjectGlossary_Description;
    public static string Kind => WorkflowText.ProjectGlossary_Kind;
    public static string Locale => WorkflowText.ProjectGlossary_Locale;
    public static string LocaleAll => WorkflowText.ProjectGlossary_LocaleAll;
    public static string LocaleGerman => WorkflowText.ProjectGlossary_LocaleGerman;
    public static string LocaleEnglish => WorkflowText.ProjectGlossary_LocaleEnglish;
    public static string Priority => WorkflowText.ProjectGlossary_Priority;
    public static string Enabled => WorkflowText.ProjectGlossary_Enabled;
    public static string Active => WorkflowText.ProjectGlossary_Active;
    public static string Inactive => WorkflowText.ProjectGlossary_Inactive;
    public static string Conflict => WorkflowText.ProjectGlossary_Conflict;
    public static string ConflictHint => WorkflowText.ProjectGlossary_ConflictHint;
    public static string ProjectWins => WorkflowText.ProjectGlossary_ProjectWins;
    public static string Save => WorkflowText.ProjectGlossary_Save;
    public static string Delete => WorkflowText.ProjectGlossary_Delete;
    public static string Cancel => WorkflowText.ProjectGlossary_Cancel;
    public static string DeleteTitle => WorkflowText.ProjectGlossary_DeleteTitle;
    /// <summary>
    /// DeleteText and DeleteTextGlobal take no argument, unlike PreviewCreate, so their
    /// confirmation text cannot name the term being deleted.
    /// </summary>
    public static string DeleteText => WorkflowText.ProjectGlossary_DeleteText;
    public static string DeleteTextGlobal => WorkflowText.ProjectGlossary_DeleteTextGlobal;
    public static string PreviewTitle => WorkflowText.ProjectGlossary_PreviewTitle;
    public static string PreviewIntro => WorkflowText.ProjectGlossary_PreviewIntro;
    /// <summary>
    /// Formatting uses the UI culture so the alias lands in a template written for that language;
    /// the template's placeholder takes the alias.
    /// </summary>
    public static string PreviewCreate(string alias) => string.Format(CultureInfo.CurrentUICulture, WorkflowText.ProjectGlossary_PreviewCreate, alias);
    /// <summary>
    /// Same pattern as PreviewCreate with another template; if that resource has no {0} the alias
    /// is simply dropped, and a placeholder such as {1} would make string.Format throw
    /// FormatException because only one argument is supplied.
    /// </summary>
    public static string PreviewUpdate(string alias) => string.Format(CultureInfo.CurrentUICulture, WorkflowText.ProjectGlossary_PreviewUpdate, alias);
    public static string Confirm => WorkflowText.ProjectGlossary_Confirm;
    public static string Expires => WorkflowText.ProjectGlossary_Expires;
    public static string Risk => WorkflowText.ProjectGlossary_Risk;
    public static string Before => WorkflowText.ProjectGlossary_Before;
    public static string After => WorkflowText.ProjectGlossary_After;
    public static string UsedTerms => WorkflowText.ProjectGlossary_UsedTerms;
    public static string CanonicalQuestion => WorkflowText.ProjectGlossary_CanonicalQuestion;
    public static string Ambiguity => WorkflowText.ProjectGlossary_Ambiguity;
    public static string ScopeProject => WorkflowText.ProjectGlossary_ScopeProject;
    public static string ScopeGlobal => WorkflowText.ProjectGlossary_ScopeGlobal;
    public static string Import => WorkflowText.ProjectGlossary_Import;
    public static string Export => WorkflowText.ProjectGlossary_Export;
    public static string SelectImportFile => WorkflowText.ProjectGlossary_SelectImportFile;
    public static string ImportHint => WorkflowText.ProjectGlossary_ImportHint;
    /// <summary>
    /// ImportInvalid and ImportTooLarge are fixed messages without arguments, so they cannot report
    /// the offending size or limit; ImportSummary is the only import text that takes a value.
    /// </summary>
    public static string ImportInvalid => WorkflowText.ProjectGlossary_ImportInvalid;
    public static string ImportTooLarge => WorkflowText.ProjectGlossary_ImportTooLarge;
    /// <summary>
    /// The count is formatted with the UI culture, so digit grouping follows the interface language
    /// rather than the server's formatting culture.
    /// </summary>
    public static string ImportSummary(int count) => string.Format(CultureInfo.CurrentUICulture, WorkflowText.ProjectGlossary_ImportSummary, count);
    /// <summary>
    /// Saved, Deleted and the error texts below are plain strings, so a caller that stores one and
    /// shows it later keeps the language of the request that read it.
    /// </summary>
    public static string Saved => WorkflowText.ProjectGlossary_Saved;
    public static string Deleted => WorkflowText.ProjectGlossary_Deleted;
    public static string Invalid => WorkflowText.ProjectGlossary_Invalid;
    public static string InvalidDocument => WorkflowText.ProjectGlossary_InvalidDocument;
    public static string RevisionConflict => WorkflowText.ProjectGlossary_RevisionConflict;
    public static string NotFound => WorkflowText.ProjectGlossary_NotFound;
    /// <summary>
    /// The number is formatted with the UI culture: with de-DE, 1234 in a {0:N0} placeholder reads
    /// 1.234, while a bare {0} prints 1234 without grouping in any culture.
    /// </summary>
    public static string Version(int value) => string.Format(CultureInfo.CurrentUICulture, WorkflowText.ProjectGlossary_Version, value);

    /// <summary>
    /// Kinds added later without a resource entry fall back to the enum name, so the page shows the
    /// raw identifier instead of failing.
    /// </summary>
    public static string KindName(ProjectGlossaryTermKind kind) => kind switch
    {
        ProjectGlossaryTermKind.Synonym => WorkflowText.ProjectGlossary_KindName_Synonym,
        ProjectGlossaryTermKind.Abbreviation => WorkflowText.ProjectGlossary_KindName_Abbreviation,
        ProjectGlossaryTermKind.Entity => WorkflowText.ProjectGlossary_KindName_Entity,
        ProjectGlossaryTermKind.ReleaseTerm => WorkflowText.ProjectGlossary_KindName_ReleaseTerm,
        ProjectGlossaryTermKind.Criticality => WorkflowText.ProjectGlossary_KindName_Criticality,
        ProjectGlossaryTermKind.Status => WorkflowText.ProjectGlossary_KindName_Status,
        _ => kind.ToString()
    };
}
