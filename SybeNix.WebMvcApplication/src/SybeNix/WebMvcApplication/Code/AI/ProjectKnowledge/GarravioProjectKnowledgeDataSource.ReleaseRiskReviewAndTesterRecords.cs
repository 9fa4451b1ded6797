/*
 * Declares private immutable records that the partial data source uses to carry release-risk
 * projection results, review owners and tester identities.
 */
#nullable enable
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge {
  public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource {
    private sealed record ReleaseRiskProjectionSet(
      bool StoredDocumentIsValid,
      bool HasExplicitContexts,
      ReleaseRiskProjectionData? Data,
      IReadOnlyList<ProjectReleaseRiskProjection> Projections) {
      /// <summary>
      /// One shared instance, created once, marks an unusable stored document: both flags false,
      /// null data and an empty, non-null projection list.
      /// </summary>
      public static ReleaseRiskProjectionSet Invalid { get; } = new(
        StoredDocumentIsValid: false,
        HasExplicitContexts: false,
        Data: null,
        Projections: Array.Empty<ProjectReleaseRiskProjection>());
    }

    /// <summary>
    /// Keeps each project's risk snapshot and input together with its release context and a
    /// fallback knowledge source.
    /// </summary>
    private sealed record ProjectReleaseRiskProjection(
      ProjectReleaseRiskSnapshot Snapshot,
      ProjectReleaseRiskInput Input,
      ProjectReleaseContext Context,
      ProjectKnowledgeSource FallbackSource);

    private sealed record ReviewOwner(
      IReviewable Object,
      string Entity,
      string Title,
      string Url);

    /// <summary>
    /// Holds a tester's display name, account name and numeric user id alongside a separate search
    /// value.
    /// </summary>
    private sealed record TesterIdentity(
      string DisplayName,
      string SamName,
      int UserId,
      string SearchValue);
  }
}
