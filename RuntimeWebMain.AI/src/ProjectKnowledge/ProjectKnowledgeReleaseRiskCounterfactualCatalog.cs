/*
 * Describes the release_risk_counterfactual entity. Entities returns one internal, list-only
 * definition with 40 typed fields. The schema names a release context, then an assumption with its
 * simulation status, reason and target count, then one risk signal. It gives that signal's state
 * before and after the assumption as two parallel groups of nine fields. A change code and label,
 * the data time, the focus and baseline runs, a simulation notice and a source URL follow.
 */
using SybeNix.RuntimeClientServerShared;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Holds no state; the only public entry point is Entities.
/// </summary>
internal static class ProjectKnowledgeReleaseRiskCounterfactualCatalog
{
    /// <summary>
    /// Builds a new list on each call. The before* and after* groups list the same nine measures in
    /// the same order: levelCode, level, canAssess, affectedCount, totalCount, observedValue,
    /// dataQualityCode, dataQuality and limitation. These mirror the release_risk_signal columns
    /// but leave out observedPercent and deltaPercentagePoints, so this entity has no Decimal
    /// fields. The context, signal, run and data-time fields reuse the release-risk labels. Here
    /// statusCode and status use the simulation labels, not the release context ones. focusRunId
    /// and baselineRunId are the only Identifier fields.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities() =>
        [
            new(
                "release_risk_counterfactual",
                ProjectKnowledgeLocalization.ReleaseRiskCounterfactuals,
                [
                    Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.String),
                    Field("contextId", ProjectKnowledgeLocalization.ReleaseRiskContextId, ProjectKnowledgeFieldType.String),
                    Field("contextTitle", ProjectKnowledgeLocalization.ReleaseRiskContextTitle, ProjectKnowledgeFieldType.String),
                    Field("assumptionCode", ProjectKnowledgeLocalization.CounterfactualAssumptionCode, ProjectKnowledgeFieldType.String),
                    Field("assumption", ProjectKnowledgeLocalization.CounterfactualAssumption, ProjectKnowledgeFieldType.String),
                    Field("statusCode", ProjectKnowledgeLocalization.SimulationStatusCode, ProjectKnowledgeFieldType.String),
                    Field("status", ProjectKnowledgeLocalization.SimulationStatus, ProjectKnowledgeFieldType.String),
                    Field("reasonCode", ProjectKnowledgeLocalization.SimulationReasonCode, ProjectKnowledgeFieldType.String),
                    Field("reason", ProjectKnowledgeLocalization.SimulationReason, ProjectKnowledgeFieldType.String),
                    Field("targetCount", ProjectKnowledgeLocalization.SimulationTargetCount, ProjectKnowledgeFieldType.Integer),
                    Field("signalId", ProjectKnowledgeLocalization.ReleaseRiskSignalId, ProjectKnowledgeFieldType.String),
                    Field("signalOrder", ProjectKnowledgeLocalization.ReleaseRiskSignalOrder, ProjectKnowledgeFieldType.Integer),
                    Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String),
                    Field("beforeLevelCode", ProjectKnowledgeLocalization.BeforeRiskLevelCode, ProjectKnowledgeFieldType.String),
                    Field("beforeLevel", ProjectKnowledgeLocalization.BeforeRiskLevel, ProjectKnowledgeFieldType.String),
                    Field("beforeCanAssess", ProjectKnowledgeLocalization.BeforeCanAssess, ProjectKnowledgeFieldType.Boolean),
                    Field("beforeAffectedCount", ProjectKnowledgeLocalization.BeforeAffectedCount, ProjectKnowledgeFieldType.Integer),
                    Field("beforeTotalCount", ProjectKnowledgeLocalization.BeforeTotalCount, ProjectKnowledgeFieldType.Integer),
                    Field("beforeObservedValue", ProjectKnowledgeLocalization.BeforeObservedValue, ProjectKnowledgeFieldType.String),
                    Field("beforeDataQualityCode", ProjectKnowledgeLocalization.BeforeDataQualityCode, ProjectKnowledgeFieldType.String),
                    Field("beforeDataQuality", ProjectKnowledgeLocalization.BeforeDataQuality, ProjectKnowledgeFieldType.String),
                    Field("beforeLimitation", ProjectKnowledgeLocalization.BeforeLimitation, ProjectKnowledgeFieldType.String),
                    Field("afterLevelCode", ProjectKnowledgeLocalization.AfterRiskLevelCode, ProjectKnowledgeFieldType.String),
                    Field("afterLevel", ProjectKnowledgeLocalization.AfterRiskLevel, ProjectKnowledgeFieldType.String),
                    Field("afterCanAssess", ProjectKnowledgeLocalization.AfterCanAssess, ProjectKnowledgeFieldType.Boolean),
                    Field("afterAffectedCount", ProjectKnowledgeLocalization.AfterAffectedCount, ProjectKnowledgeFieldType.Integer),
                    Field("afterTotalCount", ProjectKnowledgeLocalization.AfterTotalCount, ProjectKnowledgeFieldType.Integer),
                    Field("afterObservedValue", ProjectKnowledgeLocalization.AfterObservedValue, ProjectKnowledgeFieldType.String),
                    Field("afterDataQualityCode", ProjectKnowledgeLocalization.AfterDataQualityCode, ProjectKnowledgeFieldType.String),
                    Field("afterDataQuality", ProjectKnowledgeLocalization.AfterDataQuality, ProjectKnowledgeFieldType.String),
                    Field("afterLimitation", ProjectKnowledgeLocalization.AfterLimitation, ProjectKnowledgeFieldType.String),
                    Field("changeCode", ProjectKnowledgeLocalization.CounterfactualChangeCode, ProjectKnowledgeFieldType.String),
                    Field("change", ProjectKnowledgeLocalization.CounterfactualChange, ProjectKnowledgeFieldType.String),
                    Field("dataAsOfUtc", ProjectKnowledgeLocalization.ReleaseRiskDataAsOf, ProjectKnowledgeFieldType.DateTime),
                    Field("focusRunId", ProjectKnowledgeLocalization.ReleaseRiskFocusRunId, ProjectKnowledgeFieldType.Identifier),
                    Field("focusRunTitle", ProjectKnowledgeLocalization.ReleaseRiskFocusRun, ProjectKnowledgeFieldType.String),
                    Field("baselineRunId", ProjectKnowledgeLocalization.ReleaseRiskBaselineRunId, ProjectKnowledgeFieldType.Identifier),
                    Field("baselineRunTitle", ProjectKnowledgeLocalization.ReleaseRiskBaselineRun, ProjectKnowledgeFieldType.String),
                    Field("simulationNotice", ProjectKnowledgeLocalization.SimulationNotice, ProjectKnowledgeFieldType.String),
                    Field("sourceUrl", ProjectKnowledgeLocalization.SourceUrl, ProjectKnowledgeFieldType.String)
                ],
                [
                    ProjectKnowledgeOperation.List
                ],
                [],
                Sensitivity: AiSensitivity.Internal)
        ];

    /// <summary>
    /// Uses the same flags as the release-risk helper: true, true, then false for the third flag.
    /// It also passes false in the last position, which the release_context helper uses for
    /// Searchable. None of the 40 fields is therefore searchable.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type) =>
        new(name, displayName, type, true, true, false, false);
}
