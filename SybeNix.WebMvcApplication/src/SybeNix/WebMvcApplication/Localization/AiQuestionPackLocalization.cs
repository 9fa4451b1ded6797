/*
 * Exposes the question-pack UI texts as static members that read the matching WorkflowText entries
 * on every access. Nothing is cached here, so each read reflects whatever culture WorkflowText
 * resolves at that moment. Plain properties return the entry unchanged. The methods that take a
 * count or pack id run the entry through string.Format with CultureInfo.CurrentCulture, so the
 * argument is written with that culture's separators and format rules.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

public static class AiQuestionPackLocalization
{
    public static string SectionEyebrow => WorkflowText.AiQuestionPack_SectionEyebrow;
    public static string SectionTitle => WorkflowText.AiQuestionPack_SectionTitle;
    public static string SectionDescription => WorkflowText.AiQuestionPack_SectionDescription;
    public static string Preview => WorkflowText.AiQuestionPack_Preview;
    public static string Favorite => WorkflowText.AiQuestionPack_Favorite;
    public static string Unfavorite => WorkflowText.AiQuestionPack_Unfavorite;
    public static string BrowserLocal => WorkflowText.AiQuestionPack_BrowserLocal;
    public static string PreviewTitle => WorkflowText.AiQuestionPack_PreviewTitle;
    public static string SnapshotHint => WorkflowText.AiQuestionPack_SnapshotHint;
    /// <summary>
    /// The entry is used as a composite format string with a single argument, so a placeholder
    /// index above {0} in the resource text makes string.Format throw FormatException.
    /// </summary>
    public static string ProviderCalls(int count) => string.Format(CultureInfo.CurrentCulture, WorkflowText.AiQuestionPack_ProviderCalls, count);
    /// <summary>
    /// ProviderCalls and ProviderCallsFormat read two different entries. The Format variant is
    /// returned without string.Format, leaving any placeholders for the caller to fill. The same
    /// pairing repeats for MaximumRows, SourceCount and MatchCount.
    /// </summary>
    public static string ProviderCallsFormat => WorkflowText.AiQuestionPack_ProviderCallsFormat;
    public static string NoAiCost => WorkflowText.AiQuestionPack_NoAiCost;
    public static string ReadOnly => WorkflowText.AiQuestionPack_ReadOnly;
    public static string MaximumRows(int count) => string.Format(CultureInfo.CurrentCulture, WorkflowText.AiQuestionPack_MaximumRows, count);
    public static string MaximumRowsFormat => WorkflowText.AiQuestionPack_MaximumRowsFormat;
    public static string SectionsFormat => WorkflowText.AiQuestionPack_SectionsFormat;
    public static string Run => WorkflowText.AiQuestionPack_Run;
    public static string Running => WorkflowText.AiQuestionPack_Running;
    public static string Close => WorkflowText.AiQuestionPack_Close;
    public static string ResultTitle => WorkflowText.AiQuestionPack_ResultTitle;
    public static string CurrentSnapshot => WorkflowText.AiQuestionPack_CurrentSnapshot;
    public static string Complete => WorkflowText.AiQuestionPack_Complete;
    public static string Limited => WorkflowText.AiQuestionPack_Limited;
    public static string Empty => WorkflowText.AiQuestionPack_Empty;
    public static string Unavailable => WorkflowText.AiQuestionPack_Unavailable;
    public static string EmptyExplanation => WorkflowText.AiQuestionPack_EmptyExplanation;
    public static string SourceCount(int count) => string.Format(CultureInfo.CurrentCulture, WorkflowText.AiQuestionPack_SourceCount, count);
    public static string SourceCountFormat => WorkflowText.AiQuestionPack_SourceCountFormat;
    /// <summary>
    /// Takes a long rather than an int, so match totals above int.MaxValue still format without
    /// overflow.
    /// </summary>
    public static string MatchCount(long count) => string.Format(CultureInfo.CurrentCulture, WorkflowText.AiQuestionPack_MatchCount, count);
    public static string MatchCountFormat => WorkflowText.AiQuestionPack_MatchCountFormat;
    public static string PreviewLimited => WorkflowText.AiQuestionPack_PreviewLimited;
    public static string AskInChat => WorkflowText.AiQuestionPack_AskInChat;
    public static string RunAgain => WorkflowText.AiQuestionPack_RunAgain;
    public static string RunFailed => WorkflowText.AiQuestionPack_RunFailed;
    /// <summary>
    /// A null packId is formatted as empty text by string.Format rather than throwing. The id is
    /// inserted exactly as given, with no escaping.
    /// </summary>
    public static string McpRunInstruction(string packId) => string.Format(
        CultureInfo.CurrentCulture,
        WorkflowText.AiQuestionPack_McpRunInstruction,
        packId);
    public static string StepFailed => WorkflowText.AiQuestionPack_StepFailed;
    public static string PackUnavailable => WorkflowText.AiQuestionPack_PackUnavailable;
}
