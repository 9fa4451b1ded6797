/*
 * Supplies the UI text for the project AI chat memory settings. Fixed labels come from
 * WorkflowText, and are re-read on every access because each property is expression-bodied. Three
 * formatters insert turn, token and character counts into the template properties declared above
 * them. Two lookups turn a ProjectAiChatMemoryMode into its title or description by reusing the
 * per-mode properties.
 */
using System.Globalization;
using RuntimeWebMain.AI.ProjectChat;
namespace SybeNix.WebMvcApplication.Localization;
public static class ProjectAiChatMemoryLocalization {
    public static string Title => WorkflowText.ProjectAiChatMemory_Title;
    public static string ShortTitle => WorkflowText.ProjectAiChatMemory_ShortTitle;
    public static string Intro => WorkflowText.ProjectAiChatMemory_Intro;
    public static string CardDescription => WorkflowText.ProjectAiChatMemory_CardDescription;
    public static string BackToAi => WorkflowText.ProjectAiChatMemory_BackToAi;
    public static string Mode => WorkflowText.ProjectAiChatMemory_Mode;
    public static string Recommended => WorkflowText.ProjectAiChatMemory_Recommended;
    public static string AutomaticTitle => WorkflowText.ProjectAiChatMemory_AutomaticTitle;
    public static string AutomaticDescription => WorkflowText.ProjectAiChatMemory_AutomaticDescription;
    public static string CompactTitle => WorkflowText.ProjectAiChatMemory_CompactTitle;
    public static string CompactDescription => WorkflowText.ProjectAiChatMemory_CompactDescription;
    public static string StandardTitle => WorkflowText.ProjectAiChatMemory_StandardTitle;
    public static string StandardDescription => WorkflowText.ProjectAiChatMemory_StandardDescription;
    public static string ExtendedTitle => WorkflowText.ProjectAiChatMemory_ExtendedTitle;
    public static string ExtendedDescription => WorkflowText.ProjectAiChatMemory_ExtendedDescription;
    public static string CustomTitle => WorkflowText.ProjectAiChatMemory_CustomTitle;
    public static string CustomDescription => WorkflowText.ProjectAiChatMemory_CustomDescription;
    public static string ExpertValues => WorkflowText.ProjectAiChatMemory_ExpertValues;
    public static string ExpertValuesHint => WorkflowText.ProjectAiChatMemory_ExpertValuesHint;
    public static string MaximumHistoryTurns => WorkflowText.ProjectAiChatMemory_MaximumHistoryTurns;
    public static string MaximumQuestionCharacters => WorkflowText.ProjectAiChatMemory_MaximumQuestionCharacters;
    public static string MaximumAnswerCharacters => WorkflowText.ProjectAiChatMemory_MaximumAnswerCharacters;
    public static string MaximumHistoryTokens => WorkflowText.ProjectAiChatMemory_MaximumHistoryTokens;
    public static string NewestFirstHint => WorkflowText.ProjectAiChatMemory_NewestFirstHint;
    public static string EffectiveSettings => WorkflowText.ProjectAiChatMemory_EffectiveSettings;
    public static string EffectiveForAssignedModel => WorkflowText.ProjectAiChatMemory_EffectiveForAssignedModel;
    public static string Save => WorkflowText.ProjectAiChatMemory_Save;
    public static string Saved => WorkflowText.ProjectAiChatMemory_Saved;
    public static string Invalid => WorkflowText.ProjectAiChatMemory_Invalid;
    /// <summary>
    /// These three templates are exposed unformatted; only the Format methods below fill their
    /// placeholders.
    /// </summary>
    public static string TurnsTemplate => WorkflowText.ProjectAiChatMemory_TurnsTemplate;
    public static string TokenBudgetTemplate => WorkflowText.ProjectAiChatMemory_TokenBudgetTemplate;
    public static string CharacterLimitsTemplate => WorkflowText.ProjectAiChatMemory_CharacterLimitsTemplate;
    /// <summary>
    /// Passes the count as a plain int, so its look depends on the template's placeholder and the
    /// current culture; count 8 is inserted as "8".
    /// </summary>
    public static string TurnsFormat(int count) =>
        string.Format(CultureInfo.CurrentCulture, TurnsTemplate, count);
    /// <summary>
    /// Pre-formats the count with "N0" under CurrentCulture, which adds group separators and drops
    /// decimals: 32000 becomes "32,000" under en-US and "32.000" under de-DE. The other classes in
    /// this folder format with CurrentUICulture instead.
    /// </summary>
    public static string TokenBudgetFormat(int count) =>
        string.Format(CultureInfo.CurrentCulture, TokenBudgetTemplate, count.ToString("N0", CultureInfo.CurrentCulture));
    /// <summary>
    /// Both limits are formatted like the token budget and passed in order, question as argument 0
    /// and answer as argument 1. For 4000 and 12000 under en-US the template receives "4,000" and
    /// "12,000".
    /// </summary>
    public static string CharacterLimitsFormat(int question, int answer) =>
        string.Format(CultureInfo.CurrentCulture, CharacterLimitsTemplate, question.ToString("N0", CultureInfo.CurrentCulture), answer.ToString("N0", CultureInfo.CurrentCulture));
    public static string ProviderAware => WorkflowText.ProjectAiChatMemory_ProviderAware;
    public static string ConservativeFallback => WorkflowText.ProjectAiChatMemory_ConservativeFallback;
    /// <summary>
    /// A value outside the five named modes, such as a cast integer, falls back to its enum name or
    /// digits, so a title is still shown.
    /// </summary>
    public static string ModeTitle(ProjectAiChatMemoryMode mode) => mode switch {
        ProjectAiChatMemoryMode.Automatic => AutomaticTitle, ProjectAiChatMemoryMode.Compact => CompactTitle,
        ProjectAiChatMemoryMode.Standard => StandardTitle, ProjectAiChatMemoryMode.Extended => ExtendedTitle,
        ProjectAiChatMemoryMode.Custom => CustomTitle, _ => mode.ToString()
    };
    /// <summary>
    /// Unlike ModeTitle, an unknown mode yields an empty string rather than its enum name.
    /// </summary>
    public static string ModeDescription(ProjectAiChatMemoryMode mode) => mode switch {
        ProjectAiChatMemoryMode.Automatic => AutomaticDescription, ProjectAiChatMemoryMode.Compact => CompactDescription,
        ProjectAiChatMemoryMode.Standard => StandardDescription, ProjectAiChatMemoryMode.Extended => ExtendedDescription,
        ProjectAiChatMemoryMode.Custom => CustomDescription, _ => string.Empty
    };
}
