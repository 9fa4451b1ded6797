using RuntimeWebMain.AI.BlindSpots;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource
{
    /// <summary>
    /// Expands one blind-spot signal into one item per listed driver. All items share the signal's
    /// fields and differ only in the driver fields and the source.
    /// </summary>
    private static IEnumerable<ProjectKnowledgeItem> BuildProjectBlindSpotSignalItems(
        ProjectBlindSpotSignal signal,
        IReadOnlyDictionary<(string Entity, long Id), ProjectKnowledgeSource> sources,
        ProjectReleaseRiskProjection projection,
        string definitionVersion)
    {
        // A signal with no drivers still yields exactly one item, with driver null, so it is never
        // dropped from the knowledge set.
        ProjectBlindSpotDriver?[] drivers = signal.Drivers.Count == 0
            ? [null]
            : [.. signal.Drivers.Cast<ProjectBlindSpotDriver>()];

        // driverIndex is used in the item id, so ids depend on the order of signal.Drivers.
        foreach ((int driverIndex, ProjectBlindSpotDriver? driver) in drivers.Index())
        {
            // A driver whose (Entity, Id) has no entry in sources, and the driverless case, link
            // to the projection's fallback source.
            ProjectKnowledgeSource source = driver is not null
                && sources.TryGetValue((driver.Entity, driver.Id), out ProjectKnowledgeSource? driverSource)
                ? driverSource
                : projection.FallbackSource;

            yield return new ProjectKnowledgeItem(
                new Dictionary<string, object?>
                {
                    ["id"] = $"{projection.Context?.Id.ToString("D") ?? "legacy"}:{signal.Code}:{driverIndex + 1}",
                    ["contextId"] = projection.Context?.Id.ToString("D") ?? string.Empty,
                    ["contextTitle"] = projection.Context?.Title ?? string.Empty,
                    ["hasExplicitContext"] = projection.Context is not null,
                    ["definitionVersion"] = definitionVersion,
                    ["signalId"] = signal.Code,
                    ["signalOrder"] = signal.Order,
                    ["title"] = ProjectBlindSpotLocalization.Title(signal.Code),
                    ["statusCode"] = signal.Status.ToString(),
                    ["status"] = ProjectBlindSpotLocalization.Status(signal.Status),
                    ["priorityCode"] = signal.Priority.ToString(),
                    ["priority"] = ProjectBlindSpotLocalization.Priority(signal.Priority),
                    ["canAssess"] = signal.CanAssess,
                    ["affectedCount"] = signal.AffectedCount,
                    ["totalCount"] = signal.TotalCount,
                    ["observedValue"] = ProjectBlindSpotLocalization.ObservedValue(signal),
                    ["observedPercent"] = signal.ObservedPercent,
                    ["thresholdCode"] = signal.ThresholdCode,
                    ["thresholdValue"] = signal.ThresholdValue,
                    ["threshold"] = ProjectBlindSpotLocalization.Threshold(signal),
                    ["dataQualityCode"] = signal.DataQuality.ToString(),
                    ["dataQuality"] = ProjectReleaseRiskLocalization.DataQuality(signal.DataQuality),
                    ["limitationCode"] = signal.LimitationCode,
                    ["limitation"] = ProjectBlindSpotLocalization.Limitation(signal.LimitationCode),
                    ["nextCheckCode"] = signal.NextCheckCode,
                    ["nextCheck"] = ProjectBlindSpotLocalization.NextCheck(signal.NextCheckCode),
                    ["dataAsOfUtc"] = signal.DataAsOfUtc,
                    ["driverType"] = driver?.Entity ?? string.Empty,
                    ["driverId"] = driver?.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
                    ["driverTitle"] = driver?.Title ?? string.Empty,
                    ["driverDetailCode"] = driver?.DetailCode ?? string.Empty,
                    ["driverDetail"] = driver is null ? string.Empty : ProjectBlindSpotLocalization.DriverDetail(driver.DetailCode),
                    ["driverUrl"] = driver is null ? string.Empty : source.Url,
                    ["displayedDriverCount"] = signal.Drivers.Count,
                    ["driversTruncated"] = signal.DriversTruncated,
                    ["sourceUrl"] = projection.FallbackSource.Url
                },
                source);
        }
    }
}
