/*
 * Holds one side of a release comparison as an immutable record: its context, scope sources,
 * entries and gaps, plus flags for access and run completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison
{
    /// <summary>
    /// Canonical comparison projection for one side of a project release comparison.
    /// </summary>
    public sealed record ProjectReleaseComparisonSide(
        Guid ProjectId,
        ProjectReleaseContext Context,
        long ContextDocumentRevision,
        IReadOnlyList<ProjectReleaseComparisonSource> Sources,
        IReadOnlyList<ProjectReleaseComparisonEntry> Entries,
        IReadOnlyList<ProjectReleaseComparisonGap> Gaps,
        bool FullAccess,
        bool AllRunsCompleted)
    {
        /// <summary>
        /// This optional capture time is left out of the serialized JSON while it is null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CapturedUtc { get; init; }

        /// <summary>
        /// An empty Sources list gives false, and otherwise it is true only if no source has an
        /// Unknown scope, so one Unknown source among several makes it false.
        /// </summary>
        public bool ScopeKnown => Sources.Count > 0 && Sources.All(s => s.ScopeSource != ProjectReleaseScopeSource.Unknown);
    }
}
