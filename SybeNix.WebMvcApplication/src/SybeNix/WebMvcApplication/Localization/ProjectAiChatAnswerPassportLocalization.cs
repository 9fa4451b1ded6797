/*
 * Turns Answer Passport domain values into display text drawn from WorkflowText resources:
 * completeness, claim classes, calculations and limitations. Plain labels are pass-through
 * properties that are read again on every access. The enum mappers use switch expressions whose
 * discard arm returns a generic fallback resource, so an unlisted or undefined enum value still
 * gets text instead of throwing. Calculation is the only member that formats: it picks a format
 * resource by calculation kind and fills it with a title and two counts.
 */
using System.Globalization;
using RuntimeWebMain.AI.AnswerPassport;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Centralises visible Answer Passport and Answer Evidence text. Deterministic adapters
/// keep their wording in the .NET resource system; this helper only maps domain values
/// to those culture-resolved strings and fills numeric placeholders.
/// </summary>
public static class ProjectAiChatAnswerPassportLocalization
{
    public static string Title => WorkflowText.ProjectAiChatAnswerPassport_Title;
    public static string Summary => WorkflowText.ProjectAiChatAnswerPassport_Summary;
    public static string Complete => WorkflowText.ProjectAiChatAnswerPassport_Complete;
    public static string Limited => WorkflowText.ProjectAiChatAnswerPassport_Limited;
    public static string Legacy => WorkflowText.ProjectAiChatAnswerPassport_Legacy;
    public static string EvaluatedAt => WorkflowText.ProjectAiChatAnswerPassport_EvaluatedAt;
    public static string CompletenessLabel => WorkflowText.ProjectAiChatAnswerPassport_CompletenessLabel;
    public static string OldestSourceData => WorkflowText.ProjectAiChatAnswerPassport_OldestSourceData;
    public static string CurrentSnapshot => WorkflowText.ProjectAiChatAnswerPassport_CurrentSnapshot;
    public static string Capability => WorkflowText.ProjectAiChatAnswerPassport_Capability;
    public static string PlanFingerprint => WorkflowText.ProjectAiChatAnswerPassport_PlanFingerprint;
    public static string QueryContract => WorkflowText.ProjectAiChatAnswerPassport_QueryContract;
    public static string Constraints => WorkflowText.ProjectAiChatAnswerPassport_Constraints;
    public static string MaximumResultLimit => WorkflowText.ProjectAiChatAnswerPassport_MaximumResultLimit;
    public static string AuthorizedMatches => WorkflowText.ProjectAiChatAnswerPassport_AuthorizedMatches;
    public static string DisplayedRows => WorkflowText.ProjectAiChatAnswerPassport_DisplayedRows;
    public static string VisibleSources => WorkflowText.ProjectAiChatAnswerPassport_VisibleSources;
    public static string FactCount => WorkflowText.ProjectAiChatAnswerPassport_FactCount;
    public static string DerivedMetricCount => WorkflowText.ProjectAiChatAnswerPassport_DerivedMetricCount;
    public static string Calculations => WorkflowText.ProjectAiChatAnswerPassport_Calculations;
    public static string ClaimClasses => WorkflowText.ProjectAiChatAnswerPassport_ClaimClasses;
    public static string Limitations => WorkflowText.ProjectAiChatAnswerPassport_Limitations;
    public static string NoLimitations => WorkflowText.ProjectAiChatAnswerPassport_NoLimitations;
    public static string NoQueryContract => WorkflowText.ProjectAiChatAnswerPassport_NoQueryContract;
    public static string ModelInterpretationBadge => WorkflowText.ProjectAiChatAnswerPassport_ModelInterpretationBadge;
    public static string DeterministicBadge => WorkflowText.ProjectAiChatAnswerPassport_DeterministicBadge;
    public static string OpenDetails => WorkflowText.ProjectAiChatAnswerPassport_OpenDetails;
    public static string CsvMetadataPrefix => WorkflowText.ProjectAiChatAnswerPassport_CsvMetadataPrefix;
    /// <summary>
    /// EvaluatedFormat and the Calculation*Format properties return composite format strings, not
    /// finished text. Calculation passes the title, authorized matches and displayed rows as {0},
    /// {1} and {2}, in that order.
    /// </summary>
    public static string EvaluatedFormat => WorkflowText.ProjectAiChatAnswerPassport_EvaluatedFormat;
    public static string CalculationExactFormat => WorkflowText.ProjectAiChatAnswerPassport_CalculationExactFormat;
    public static string CalculationRowsFormat => WorkflowText.ProjectAiChatAnswerPassport_CalculationRowsFormat;
    public static string CalculationSearchFormat => WorkflowText.ProjectAiChatAnswerPassport_CalculationSearchFormat;
    public static string CalculationGroupsFormat => WorkflowText.ProjectAiChatAnswerPassport_CalculationGroupsFormat;
    public static string CalculationTrendFormat => WorkflowText.ProjectAiChatAnswerPassport_CalculationTrendFormat;
    public static string CalculationClustersFormat => WorkflowText.ProjectAiChatAnswerPassport_CalculationClustersFormat;
    public static string CalculationRiskFormat => WorkflowText.ProjectAiChatAnswerPassport_CalculationRiskFormat;

    /// <summary>
    /// Any value other than Complete or Limited is shown as Legacy, including an integer cast to
    /// the enum that has no defined member.
    /// </summary>
    public static string Completeness(AiAnswerPassportCompleteness value) => value switch
    {
        AiAnswerPassportCompleteness.Complete => Complete,
        AiAnswerPassportCompleteness.Limited => Limited,
        _ => Legacy
    };

    /// <summary>
    /// ModelInterpretation reuses ModelInterpretationBadge instead of a dedicated label resource,
    /// so rewording the badge also changes this label. Unknown classes fall back to the generic
    /// claim label.
    /// </summary>
    public static string ClaimLabel(AiAnswerClaimClass value) => value switch
    {
        AiAnswerClaimClass.Fact => WorkflowText.ProjectAiChatAnswerPassport_ClaimLabel_Fact,
        AiAnswerClaimClass.DerivedMetric => WorkflowText.ProjectAiChatAnswerPassport_ClaimLabel_DerivedMetric,
        AiAnswerClaimClass.ModelInterpretation => ModelInterpretationBadge,
        _ => WorkflowText.ProjectAiChatAnswerPassport_ClaimLabel
    };

    /// <summary>
    /// This mirrors ClaimLabel, except that ModelInterpretation has its own description resource
    /// instead of sharing the badge text.
    /// </summary>
    public static string ClaimDescription(AiAnswerClaimClass value) => value switch
    {
        AiAnswerClaimClass.Fact => WorkflowText.ProjectAiChatAnswerPassport_ClaimDescription_Fact,
        AiAnswerClaimClass.DerivedMetric => WorkflowText.ProjectAiChatAnswerPassport_ClaimDescription_DerivedMetric,
        AiAnswerClaimClass.ModelInterpretation => WorkflowText.ProjectAiChatAnswerPassport_ClaimDescription_ModelInterpretation,
        _ => WorkflowText.ProjectAiChatAnswerPassport_ClaimDescription
    };

    public static string Calculation(AiAnswerPassportCalculation value)
    {
        // Any kind not listed in this switch, including unknown values, uses the rows format.
        var format = value.Kind switch
        {
            AiAnswerCalculationKind.Exact => CalculationExactFormat,
            AiAnswerCalculationKind.Groups => CalculationGroupsFormat,
            AiAnswerCalculationKind.Trend => CalculationTrendFormat,
            AiAnswerCalculationKind.Clusters => CalculationClustersFormat,
            AiAnswerCalculationKind.Risk => CalculationRiskFormat,
            AiAnswerCalculationKind.Search => CalculationSearchFormat,
            _ => CalculationRowsFormat
        };
        // Numbers are formatted with CurrentCulture, not CurrentUICulture, and a null
        // AuthorizedMatchCount is printed as 0. Example: a title of "Open tasks", null matches and
        // 12 displayed rows fill {0}, {1} and {2} with "Open tasks", 0 and 12.
        return string.Format(CultureInfo.CurrentCulture, format,
            value.Title, value.AuthorizedMatchCount ?? 0, value.DisplayedRowCount);
    }

    /// <summary>
    /// Seven limitations have specific texts; every other value maps to the generic limitation
    /// resource.
    /// </summary>
    public static string Limitation(AiAnswerPassportLimitation value) => value switch
    {
        AiAnswerPassportLimitation.ResultTruncated => WorkflowText.ProjectAiChatAnswerPassport_Limitation_ResultTruncated,
        AiAnswerPassportLimitation.DataQualityLimited => WorkflowText.ProjectAiChatAnswerPassport_Limitation_DataQualityLimited,
        AiAnswerPassportLimitation.DataQualityUnavailable => WorkflowText.ProjectAiChatAnswerPassport_Limitation_DataQualityUnavailable,
        AiAnswerPassportLimitation.SourceDetailsTruncated => WorkflowText.ProjectAiChatAnswerPassport_Limitation_SourceDetailsTruncated,
        AiAnswerPassportLimitation.NoMatchingData => WorkflowText.ProjectAiChatAnswerPassport_Limitation_NoMatchingData,
        AiAnswerPassportLimitation.NoVisibleSources => WorkflowText.ProjectAiChatAnswerPassport_Limitation_NoVisibleSources,
        AiAnswerPassportLimitation.NoStructuredQuery => WorkflowText.ProjectAiChatAnswerPassport_Limitation_NoStructuredQuery,
        _ => WorkflowText.ProjectAiChatAnswerPassport_Limitation
    };
}
