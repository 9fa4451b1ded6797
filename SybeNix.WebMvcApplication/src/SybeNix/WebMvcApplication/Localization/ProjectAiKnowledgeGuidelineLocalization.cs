/*
 * Supplies the UI text for knowledge guidelines at project and global scope: list and editor
 * labels, save and delete confirmations, error messages, a version label and display names for
 * scenario ids. Almost every member simply returns a WorkflowText entry. Only Version and Scenario
 * do any work: Version fills a template with a number, and Scenario maps known ids to labels.
 */
namespace SybeNix.WebMvcApplication.Localization;
public static class ProjectAiKnowledgeGuidelineLocalization {
    public static string Title => WorkflowText.ProjectAiKnowledgeGuideline_Title;
    /// <summary>
    /// GlobalTitle, ScopeGlobal, GlobalIntro and EmptyGlobal are separate WorkflowText entries from
    /// Title, ScopeProject, Intro and Empty, so editing one set leaves the other untouched.
    /// </summary>
    public static string GlobalTitle => WorkflowText.ProjectAiKnowledgeGuideline_GlobalTitle;
    public static string ScopeGlobal => WorkflowText.ProjectAiKnowledgeGuideline_ScopeGlobal;
    public static string GlobalIntro => WorkflowText.ProjectAiKnowledgeGuideline_GlobalIntro;
    public static string BackToAiAdmin => WorkflowText.ProjectAiKnowledgeGuideline_BackToAiAdmin;
    public static string Intro => WorkflowText.ProjectAiKnowledgeGuideline_Intro;
    public static string Back => WorkflowText.ProjectAiKnowledgeGuideline_Back;
    public static string SourceTitle => WorkflowText.ProjectAiKnowledgeGuideline_SourceTitle;
    public static string SourceIntro => WorkflowText.ProjectAiKnowledgeGuideline_SourceIntro;
    public static string BackToChat => WorkflowText.ProjectAiKnowledgeGuideline_BackToChat;
    public static string VersionLabel => WorkflowText.ProjectAiKnowledgeGuideline_VersionLabel;
    public static string ScopeLabel => WorkflowText.ProjectAiKnowledgeGuideline_ScopeLabel;
    public static string New => WorkflowText.ProjectAiKnowledgeGuideline_New;
    public static string Empty => WorkflowText.ProjectAiKnowledgeGuideline_Empty;
    public static string EmptyGlobal => WorkflowText.ProjectAiKnowledgeGuideline_EmptyGlobal;
    public static string Active => WorkflowText.ProjectAiKnowledgeGuideline_Active;
    public static string Inactive => WorkflowText.ProjectAiKnowledgeGuideline_Inactive;
    public static string Conflict => WorkflowText.ProjectAiKnowledgeGuideline_Conflict;
    public static string ConflictHint => WorkflowText.ProjectAiKnowledgeGuideline_ConflictHint;
    public static string ScopeProject => WorkflowText.ProjectAiKnowledgeGuideline_ScopeProject;
    public static string EditorIntro => WorkflowText.ProjectAiKnowledgeGuideline_EditorIntro;
    public static string TitleLabel => WorkflowText.ProjectAiKnowledgeGuideline_TitleLabel;
    public static string ContentLabel => WorkflowText.ProjectAiKnowledgeGuideline_ContentLabel;
    public static string PriorityLabel => WorkflowText.ProjectAiKnowledgeGuideline_PriorityLabel;
    public static string ValidFrom => WorkflowText.ProjectAiKnowledgeGuideline_ValidFrom;
    public static string ValidUntil => WorkflowText.ProjectAiKnowledgeGuideline_ValidUntil;
    public static string ProviderScope => WorkflowText.ProjectAiKnowledgeGuideline_ProviderScope;
    public static string ApprovedProfiles => WorkflowText.ProjectAiKnowledgeGuideline_ApprovedProfiles;
    public static string OnPremisesOnly => WorkflowText.ProjectAiKnowledgeGuideline_OnPremisesOnly;
    public static string Scenarios => WorkflowText.ProjectAiKnowledgeGuideline_Scenarios;
    public static string Enabled => WorkflowText.ProjectAiKnowledgeGuideline_Enabled;
    public static string Save => WorkflowText.ProjectAiKnowledgeGuideline_Save;
    public static string Delete => WorkflowText.ProjectAiKnowledgeGuideline_Delete;
    public static string Cancel => WorkflowText.ProjectAiKnowledgeGuideline_Cancel;
    public static string DeleteTitle => WorkflowText.ProjectAiKnowledgeGuideline_DeleteTitle;
    public static string DeleteText => WorkflowText.ProjectAiKnowledgeGuideline_DeleteText;
    public static string DeleteTextGlobal => WorkflowText.ProjectAiKnowledgeGuideline_DeleteTextGlobal;
    public static string Saved => WorkflowText.ProjectAiKnowledgeGuideline_Saved;
    public static string Deleted => WorkflowText.ProjectAiKnowledgeGuideline_Deleted;
    public static string Manage => WorkflowText.ProjectAiKnowledgeGuideline_Manage;
    public static string Invalid => WorkflowText.ProjectAiKnowledgeGuideline_Invalid;
    public static string RevisionConflict => WorkflowText.ProjectAiKnowledgeGuideline_RevisionConflict;
    public static string InvalidDocument => WorkflowText.ProjectAiKnowledgeGuideline_InvalidDocument;
    public static string NotFound => WorkflowText.ProjectAiKnowledgeGuideline_NotFound;
    /// <summary>
    /// Formats with CurrentUICulture, so the number follows the UI language's rules; value 3 is
    /// inserted as "3".
    /// </summary>
    public static string Version(int value) =>
        string.Format(System.Globalization.CultureInfo.CurrentUICulture, WorkflowText.ProjectAiKnowledgeGuideline_Version, value);
    /// <summary>
    /// Translates a scenario id to a display label by exact, case-sensitive match against six ids;
    /// for example "review/tests-v1" gives WorkflowText.ProjectAiKnowledgeGuideline_Scenario_2. An
    /// id not in the list is returned unchanged as its own label, so an unlisted scenario still
    /// appears, untranslated. The ! on id only silences the nullable warning: a null id matches
    /// none of the string arms, reaches the discard and comes back as null.
    /// </summary>
    public static string Scenario(string? id)
    {
        return id switch
        {
            "project-ai-chat-v1" => WorkflowText.ProjectAiKnowledgeGuideline_Scenario_project_ai_chat_v1,
            "review/requirements-v1" => WorkflowText.ProjectAiKnowledgeGuideline_Scenario,
            "review/tests-v1" => WorkflowText.ProjectAiKnowledgeGuideline_Scenario_2,
            "generate/tests-from-requirement-v1" => WorkflowText.ProjectAiKnowledgeGuideline_Scenario_3,
            "design/test-data-v1" => WorkflowText.ProjectAiKnowledgeGuideline_Scenario_4,
            "test-planning" => WorkflowText.ProjectAiKnowledgeGuideline_Scenario_test_planning,
            _ => id!
        };
    }
}
