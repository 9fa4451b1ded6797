using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.BlindSpots;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

/// <summary>
/// The other names and forms under which the pieces of this data source call its members; each is
/// the same member.
/// </summary>
public sealed partial class GarravioProjectKnowledgeDataSource
{
    private ILogger<GarravioProjectKnowledgeDataSource>? vpu { get => logger; set => logger = value; }

    private static IEnumerable<ProjectKnowledgeItem> CreateBlindSpotItems(ProjectReleaseRiskProjection projection,
        string definitionVersion, ProjectBlindSpotSignal signal,
        IReadOnlyDictionary<(string Entity, long Id), ProjectKnowledgeSource> sources)
        => BuildProjectBlindSpotSignalItems(signal, sources, projection, definitionVersion);

    private static IEnumerable<ProjectKnowledgeItem> CreateRiskItems(ProjectReleaseRiskProjection projection,
        ProjectReleaseRiskSignal signal, IReadOnlyDictionary<(string Entity, long Id), ProjectKnowledgeSource> sources)
        => CreateSignalItems(projection, signal, sources);

    /// <summary>
    /// A data set whose notes are given one by one, such as a single note.
    /// </summary>
    private ProjectKnowledgeDataSet DataSet(string entity, string displayName, IReadOnlyList<ProjectKnowledgeItem> items,
        string? url, params string[]? notes)
        => DataSet(entity, displayName, items, url, (IReadOnlyList<string>?)notes);
}
