/*
 * Holds one immutable comparison line for a test case identity, combining its planned case,
 * variant and run ids with its content text, content fingerprints, execution result, linked
 * requirement ids and gaps.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison
{
    /// <summary>
    /// Compact deterministic comparison line for one test case identity.
    /// </summary>
    public sealed record ProjectReleaseComparisonEntry(
        ProjectReleaseComparisonIdentity Identity,
        int PlannedTestCaseId,
        int PlannedVariantId,
        int TestRunId,
        string Title,
        string VariantTitle,
        string Description,
        string Steps,
        string ExpectedResults,
        bool IsExpected,
        string SpecificationFingerprint,
        string RequirementsFingerprint,
        string PrerequisitesFingerprint,
        bool HistoricalContentAvailable,
        ProjectReleaseComparisonExecution Execution,
        IReadOnlyList<int> LinkedRequirementIds,
        IReadOnlyList<ProjectReleaseComparisonGap> Gaps)
    {
        /// <summary>
        /// This property sits outside the positional parameters, so it is set with an object
        /// initializer or a with expression, and Newtonsoft.Json leaves it out of the JSON while it
        /// is null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TestCaseRevisionId { get; init; }
    }
}
