/*
 * Describes the release_risk_signal entity. Entities returns one definition with 37 typed fields
 * that allows only the List operation and is marked internal. Its columns combine the owning
 * release context (id, title, kind, status), the signal itself (order, level, counts, observed
 * value and percent, delta, calculation, threshold, data quality), the focus and baseline runs,
 * and one driver with a displayed-driver count and a truncation flag. Every field comes from the
 * local Field helper, so all fields share one flag pattern and none is searchable.
 */
using SybeNix.RuntimeClientServerShared;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Catalogs typed release-risk snapshot signals.
/// </summary>
internal static class ProjectKnowledgeReleaseRiskCatalog
{
    /// <summary>
    /// Builds a new list on every call. With List as its only operation, the entity offers none of
    /// the Count, Search or Group operations that release_context allows. The context kind and
    /// status fields reuse the release_context display labels, so both entities show those columns
    /// under the same names. focusRunId and baselineRunId are typed Identifier, while id,
    /// contextId, signalId and driverId stay String. observedPercent and deltaPercentagePoints are
    /// the only Decimal fields; observedValue is text.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities() =>
        [
            new(
                "release_risk_signal",
                ProjectKnowledgeLocalization.ReleaseRiskSnapshot,
                [
                    Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.String),
                    Field("contextId", ProjectKnowledgeLocalization.ReleaseRiskContextId, ProjectKnowledgeFieldType.String),
                    Field("contextTitle", ProjectKnowledgeLocalization.ReleaseRiskContextTitle, ProjectKnowledgeFieldType.String),
                    Field("contextKindCode", ProjectKnowledgeLocalization.ReleaseContextKindCode, ProjectKnowledgeFieldType.String),
                    Field("contextKind", ProjectKnowledgeLocalization.ReleaseContextKind, ProjectKnowledgeFieldType.String),
                    Field("contextStatusCode", ProjectKnowledgeLocalization.ReleaseContextStatusCode, ProjectKnowledgeFieldType.String),
                    Field("contextStatus", ProjectKnowledgeLocalization.ReleaseContextStatus, ProjectKnowledgeFieldType.String),
                    Field("hasExplicitContext", ProjectKnowledgeLocalization.ReleaseRiskHasExplicitContext, ProjectKnowledgeFieldType.Boolean),
                    Field("signalId", ProjectKnowledgeLocalization.ReleaseRiskSignalId, ProjectKnowledgeFieldType.String),
                    Field("signalOrder", ProjectKnowledgeLocalization.ReleaseRiskSignalOrder, ProjectKnowledgeFieldType.Integer),
                    Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String),
                    Field("levelCode", ProjectKnowledgeLocalization.ReleaseRiskLevelCode, ProjectKnowledgeFieldType.String),
                    Field("level", ProjectKnowledgeLocalization.ReleaseRiskLevel, ProjectKnowledgeFieldType.String),
                    Field("canAssess", ProjectKnowledgeLocalization.ReleaseRiskCanAssess, ProjectKnowledgeFieldType.Boolean),
                    Field("affectedCount", ProjectKnowledgeLocalization.ReleaseRiskAffectedCount, ProjectKnowledgeFieldType.Integer),
                    Field("totalCount", ProjectKnowledgeLocalization.ReleaseRiskTotalCount, ProjectKnowledgeFieldType.Integer),
                    Field("observedValue", ProjectKnowledgeLocalization.ReleaseRiskObservedValue, ProjectKnowledgeFieldType.String),
                    Field("observedPercent", ProjectKnowledgeLocalization.ReleaseRiskObservedPercent, ProjectKnowledgeFieldType.Decimal),
                    Field("deltaPercentagePoints", ProjectKnowledgeLocalization.ReleaseRiskDelta, ProjectKnowledgeFieldType.Decimal),
                    Field("summary", ProjectKnowledgeLocalization.Summary, ProjectKnowledgeFieldType.String),
                    Field("calculation", ProjectKnowledgeLocalization.ReleaseRiskCalculation, ProjectKnowledgeFieldType.String),
                    Field("threshold", ProjectKnowledgeLocalization.ReleaseRiskThreshold, ProjectKnowledgeFieldType.String),
                    Field("dataQualityCode", ProjectKnowledgeLocalization.ReleaseRiskDataQualityCode, ProjectKnowledgeFieldType.String),
                    Field("dataQuality", ProjectKnowledgeLocalization.ReleaseRiskDataQuality, ProjectKnowledgeFieldType.String),
                    Field("limitation", ProjectKnowledgeLocalization.ReleaseRiskLimitation, ProjectKnowledgeFieldType.String),
                    Field("dataAsOfUtc", ProjectKnowledgeLocalization.ReleaseRiskDataAsOf, ProjectKnowledgeFieldType.DateTime),
                    Field("focusRunId", ProjectKnowledgeLocalization.ReleaseRiskFocusRunId, ProjectKnowledgeFieldType.Identifier),
                    Field("focusRunTitle", ProjectKnowledgeLocalization.ReleaseRiskFocusRun, ProjectKnowledgeFieldType.String),
                    Field("baselineRunId", ProjectKnowledgeLocalization.ReleaseRiskBaselineRunId, ProjectKnowledgeFieldType.Identifier),
                    Field("baselineRunTitle", ProjectKnowledgeLocalization.ReleaseRiskBaselineRun, ProjectKnowledgeFieldType.String),
                    Field("driverType", ProjectKnowledgeLocalization.ReleaseRiskDriverType, ProjectKnowledgeFieldType.String),
                    Field("driverId", ProjectKnowledgeLocalization.ReleaseRiskDriverId, ProjectKnowledgeFieldType.String),
                    Field("driverTitle", ProjectKnowledgeLocalization.ReleaseRiskDriver, ProjectKnowledgeFieldType.String),
                    Field("driverDetail", ProjectKnowledgeLocalization.ReleaseRiskDriverDetail, ProjectKnowledgeFieldType.String),
                    Field("driverUrl", ProjectKnowledgeLocalization.ReleaseRiskDriverUrl, ProjectKnowledgeFieldType.String),
                    Field("displayedDriverCount", ProjectKnowledgeLocalization.ReleaseRiskDisplayedDrivers, ProjectKnowledgeFieldType.Integer),
                    Field("driversTruncated", ProjectKnowledgeLocalization.ReleaseRiskDriversTruncated, ProjectKnowledgeFieldType.Boolean)
                ],
                [
                    ProjectKnowledgeOperation.List
                ],
                [],
                Sensitivity: AiSensitivity.Internal)
        ];

    /// <summary>
    /// Passes true, true, false, false for the four flags after the type. Compared with the
    /// release_context helper, the third flag is false, and the last position, where that helper
    /// puts Searchable, is always false. No field can therefore be made searchable through this
    /// helper. The counterfactual catalog has an identical private copy, so a change to the flag
    /// pattern has to be made in each.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type) =>
        new(name, displayName, type, true, true, false, false);
}
