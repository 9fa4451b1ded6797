/*
 * Declares the private record types that carry intermediate data inside the data source: a
 * defect's owning object with its entity, title and URL, an attachment count with extensions, a
 * foreign-key field with a side flag, and a bundle of data sets with their derived release-risk
 * lists.
 */
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge
{
    public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
    {
        #region Private Types

        private sealed record DefectOwner(IBugTrackerAware Object,
            string Entity, string Title, string Url);

        private sealed partial record DirectAttachmentMetadata(int Count, IReadOnlyList<string> Extensions);

        private sealed partial record ChangeKnowledgeContext;

        private sealed record ForeignKeyMapping(bool ForeignKeyOnSource, string Field);

        /// <summary>
        /// Keeps the raw data sets alongside the typed requirements, test cases, history and
        /// results, so both travel together as one value.
        /// </summary>
        private sealed record ReleaseRiskProjectionData(ProjectKnowledgeDataSet RequirementData,
            ProjectKnowledgeDataSet TestCaseData,
            ProjectKnowledgeDataSet HistoryData,
            ProjectKnowledgeDataSet ResultData,
            ProjectKnowledgeDataSet PlannedData,
            ProjectKnowledgeRelationDataSet RelationData,
            ProjectKnowledgeDataSet ChangeData,
            IReadOnlyList<ProjectReleaseRiskObject> Requirements,
            IReadOnlyList<ProjectReleaseRiskObject> TestCases,
            IReadOnlyList<RuntimeWebMain.AI.History.ProjectHistoryPoint> History,
            IReadOnlyList<ProjectReleaseRiskResult> Results)
        {
            /// <summary>
            /// These init-only properties sit outside the positional constructor; if no initializer
            /// sets them, they hold their type's default value.
            /// </summary>
            public bool ChangeIntelligenceAuthorized { get; init; }

            public ProjectReleaseRiskChangeCoverage ChangeCoverage { get; init; }
        }

        #endregion
    }
}
