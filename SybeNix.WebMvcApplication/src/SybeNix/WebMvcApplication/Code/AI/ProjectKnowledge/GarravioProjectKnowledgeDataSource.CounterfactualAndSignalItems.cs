/*
 * Converts release-risk output into flat knowledge items, each a string-keyed dictionary of codes,
 * localized labels and counts, paired with a source and a null third argument. Counterfactual
 * results give one item per before/after signal comparison. Plain signals give one item per
 * driver, or a single driver-less item when the signal has none. Both methods are lazy iterators,
 * so items are built only while a caller enumerates, and they are rebuilt on every new
 * enumeration. Neither method keeps state between calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource :
        IProjectKnowledgeDataSource,
        IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// Yields one item per comparison in the result. Every item uses the projection's fallback
    /// source, whose URL is also copied into sourceUrl. Run and data-as-of fields come from
    /// result.Baseline rather than from the projection snapshot.
    /// </summary>
    private static IEnumerable<ProjectKnowledgeItem> CreateCounterfactualItems (
            ProjectReleaseRiskProjection projection,
            ProjectReleaseRiskCounterfactualResult result)
    {
        ProjectReleaseContext? context = projection.Context;
        // "legacy" appears only inside the item id; the contextId field gets an empty string when
        // there is no context. For a null context, assumption A and signal code S, the id is
        // "legacy:A:S".
        string contextKey = context?.Id.ToString ("D") ?? "legacy";
        // Assumption and status text are computed once, outside the loop, and reused for every
        // comparison. They serve as the code fields beside the localized labels.
        string assumptionCode = result.Assumption.ToString ();
        string statusCode = result.Status.ToString ();

        // An empty Comparisons collection yields no items at all, even though the result still
        // carries assumption, status and reason.
        foreach (ProjectReleaseRiskCounterfactualComparison comparison in
                result.Comparisons)
        {
            // Before is always present and also supplies signalOrder. After may be null, and then
            // every after* field is stored as null rather than as an empty string.
            ProjectReleaseRiskSignal before = comparison.Before;
            // Nullable after-fields let a consumer tell "no after signal" apart from an after
            // signal with empty or zero values.
            ProjectReleaseRiskSignal? after = comparison.After;

            // Missing focus or baseline runs become id 0 and an empty title, not nulls. The
            // simulation notice is attached to every counterfactual item regardless of status.
            yield return new ProjectKnowledgeItem (
                    new Dictionary<string, object?>
                    {
                        ["id"] = $"{contextKey}:{assumptionCode}:{comparison.SignalCode}",
                        ["contextId"] = context?.Id.ToString ("D") ?? string.Empty,
                        ["contextTitle"] = context?.Title ?? string.Empty,
                        ["assumptionCode"] = assumptionCode,
                        ["assumption"] =
                                ProjectReleaseRiskCounterfactualLocalization.Assumption(
                                    result.Assumption),
                        ["statusCode"] = statusCode,
                        ["status"] =
                                ProjectReleaseRiskCounterfactualLocalization.Status(
                                    result.Status),
                        ["reasonCode"] = result.ReasonCode,
                        ["reason"] =
                                ProjectReleaseRiskCounterfactualLocalization.Reason(
                                    result.ReasonCode),
                        ["targetCount"] = result.TargetCount,
                        ["signalId"] = comparison.SignalCode,
                        ["signalOrder"] = before.Order,
                        ["title"] =
                                ProjectReleaseRiskLocalization.Title(
                                    comparison.SignalCode),
                        ["beforeLevelCode"] = before.Level.ToString (),
                        ["beforeLevel"] =
                                ProjectReleaseRiskLocalization.Level(
                                        before.Level),
                        ["beforeCanAssess"] = before.CanAssess,
                        ["beforeAffectedCount"] = before.AffectedCount,
                        ["beforeTotalCount"] = before.TotalCount,
                        ["beforeObservedValue"] =
                                ProjectReleaseRiskLocalization.ObservedValue(before),
                        ["beforeDataQualityCode"] = before.DataQuality.ToString (),
                        ["beforeDataQuality"] =
                                ProjectReleaseRiskLocalization.DataQuality(
                                        before.DataQuality),
                        ["beforeLimitation"] =
                                ProjectReleaseRiskLocalization.Limitation(
                                        before.LimitationCode),
                        ["afterLevelCode"] = after?.Level.ToString (),
                        ["afterLevel"] =
                                after is null
                                        ? null
                                        : ProjectReleaseRiskLocalization.Level(
                                                after.Level),
                        ["afterCanAssess"] = after?.CanAssess,
                        ["afterAffectedCount"] = after?.AffectedCount,
                        ["afterTotalCount"] = after?.TotalCount,
                        ["afterObservedValue"] =
                                after is null
                                        ? null
                                        : ProjectReleaseRiskLocalization.ObservedValue(
                                                after),
                        ["afterDataQualityCode"] = after?.DataQuality.ToString (),
                        ["afterDataQuality"] =
                                after is null
                                        ? null
                                        : ProjectReleaseRiskLocalization.DataQuality(
                                                after.DataQuality),
                        ["afterLimitation"] =
                                after is null
                                        ? null
                                        : ProjectReleaseRiskLocalization.Limitation(
                                                after.LimitationCode),
                        ["changeCode"] = comparison.Change.ToString (),
                        ["change"] =
                                ProjectReleaseRiskCounterfactualLocalization.Change(
                                    comparison.Change),
                        ["dataAsOfUtc"] = result.Baseline.GeneratedUtc,
                        ["focusRunId"] = result.Baseline.FocusRun?.TestRunId ?? 0,
                        ["focusRunTitle"] =
                                result.Baseline.FocusRun?.Title ?? string.Empty,
                        ["baselineRunId"] =
                                result.Baseline.BaselineRun?.TestRunId ?? 0,
                        ["baselineRunTitle"] =
                                result.Baseline.BaselineRun?.Title ?? string.Empty,
                        ["simulationNotice"] =
                                ProjectReleaseRiskCounterfactualLocalization.
                                        NoteNoPrediction,
                        ["sourceUrl"] = projection.FallbackSource.Url,
                    },
                    projection.FallbackSource,
                    null);
        }
    }

    /// <summary>
    /// Yields one item per driver of the signal, each repeating the full signal and context fields.
    /// The sources lookup, keyed by driver entity and id, decides which source each item carries.
    /// </summary>
    private static IEnumerable<ProjectKnowledgeItem> CreateSignalItems (
            ProjectReleaseRiskProjection projection,
            ProjectReleaseRiskSignal signal,
            IReadOnlyDictionary<(string Entity, long Id), ProjectKnowledgeSource> sources)
    {
        // The snapshot supplies only the focus and baseline run fields. dataAsOfUtc is taken from
        // the signal itself.
        ProjectReleaseRiskSnapshot snapshot = projection.Snapshot;
        ProjectReleaseContext? context = projection.Context;

        // A signal with no drivers is replaced by a one-element array holding null, so the loop
        // still yields exactly one item for that signal, with empty driver fields. The Cast to
        // nullable gives both branches the same element type.
        ProjectReleaseRiskDriver?[] drivers = signal.Drivers.Count != 0
                ? signal.Drivers.Cast<ProjectReleaseRiskDriver?> ().ToArray ()
                : new ProjectReleaseRiskDriver?[1];

        // Index pairs each element with its zero-based position. The id uses position plus one, so
        // driver numbering starts at 1.
        foreach ((int driverIndex, ProjectReleaseRiskDriver? driver) in drivers.Index ())
        {
            // The fallback source is used both for the null placeholder driver and for a real
            // driver whose (Entity, Id) key has no entry in sources.
            ProjectKnowledgeSource source =
                    driver is not null &&
                    sources.TryGetValue (
                            (driver.Entity, driver.Id),
                            out ProjectKnowledgeSource? sourceValue)
                            ? sourceValue
                            : projection.FallbackSource;

            // The context key is the same on every iteration. As in the counterfactual items,
            // "legacy" is used only in the id.
            string contextKey = context?.Id.ToString ("D") ?? "legacy";
            // For signal code S with three drivers the ids are "<key>:S:1", "<key>:S:2" and
            // "<key>:S:3". A driver-less signal gets "<key>:S:1".
            string id = $"{contextKey}:{signal.Code}:{driverIndex + 1}";

            // With no context, every context field is an empty string and hasExplicitContext is
            // false. driverUrl is empty only for the placeholder item. A real driver without a
            // matching source gets the fallback URL as its driverUrl. displayedDriverCount is the
            // real driver count, so it is 0 on the placeholder item even though one item is
            // emitted. driversTruncated is passed through unchanged.
            yield return new ProjectKnowledgeItem (
                    new Dictionary<string, object?>
                    {
                        ["id"] = id,
                        ["contextId"] = context?.Id.ToString ("D") ?? string.Empty,
                        ["contextTitle"] = context?.Title ?? string.Empty,
                        ["contextKindCode"] = context?.Kind.ToString () ?? string.Empty,
                        ["contextKind"] =
                                context is not null
                                        ? ProjectReleaseContextWebLocalization.Kind(context.Kind)
                                        : string.Empty,
                        ["contextStatusCode"] = context?.Status.ToString () ?? string.Empty,
                        ["contextStatus"] =
                                context is not null
                                        ? ProjectReleaseContextWebLocalization.Status(context.Status)
                                        : string.Empty,
                        ["hasExplicitContext"] = context is not null,
                        ["signalId"] = signal.Code,
                        ["signalOrder"] = signal.Order,
                        ["title"] = ProjectReleaseRiskLocalization.Title(signal.Code),
                        ["levelCode"] = signal.Level.ToString (),
                        ["level"] = ProjectReleaseRiskLocalization.Level(signal.Level),
                        ["canAssess"] = signal.CanAssess,
                        ["affectedCount"] = signal.AffectedCount,
                        ["totalCount"] = signal.TotalCount,
                        ["observedValue"] = ProjectReleaseRiskLocalization.ObservedValue(signal),
                        ["observedPercent"] = signal.ObservedPercent,
                        ["deltaPercentagePoints"] = signal.DeltaPercentagePoints,
                        ["summary"] = ProjectReleaseRiskLocalization.Summary(signal),
                        ["calculation"] = ProjectReleaseRiskLocalization.Calculation(signal.Code),
                        ["threshold"] = ProjectReleaseRiskLocalization.Threshold(signal.Code),
                        ["dataQualityCode"] = signal.DataQuality.ToString (),
                        ["dataQuality"] = ProjectReleaseRiskLocalization.DataQuality(signal.DataQuality),
                        ["limitation"] = ProjectReleaseRiskLocalization.Limitation(signal.LimitationCode),
                        ["dataAsOfUtc"] = signal.DataAsOfUtc,
                        ["focusRunId"] = snapshot.FocusRun?.TestRunId ?? 0,
                        ["focusRunTitle"] = snapshot.FocusRun?.Title ?? string.Empty,
                        ["baselineRunId"] = snapshot.BaselineRun?.TestRunId ?? 0,
                        ["baselineRunTitle"] = snapshot.BaselineRun?.Title ?? string.Empty,
                        ["driverType"] = driver?.Entity ?? string.Empty,
                        ["driverId"] =
                                driver?.Id.ToString (CultureInfo.InvariantCulture) ??
                                        string.Empty,
                        ["driverTitle"] = driver?.Title ?? string.Empty,
                        ["driverDetail"] =
                                driver is not null
                                        ? ProjectReleaseRiskLocalization.DriverDetail(driver.DetailCode)
                                        : string.Empty,
                        ["driverUrl"] = driver is not null ? source.Url : string.Empty,
                        ["displayedDriverCount"] = signal.Drivers.Count,
                        ["driversTruncated"] = signal.DriversTruncated
                    },
                    source,
                    null);
        }
    }
}
