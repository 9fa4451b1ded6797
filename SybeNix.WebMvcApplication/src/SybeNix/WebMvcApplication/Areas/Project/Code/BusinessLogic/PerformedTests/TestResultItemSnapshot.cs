using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Transient snapshot of a test result item's fields: description, duration,
/// tester, dates, automation evidence, historical evidence, and changed promoted custom attributes.
/// Not persisted; only lives in memory.
/// </summary>
internal sealed record TestResultItemSnapshot(
    int TestResultId,
    string? Description,
    string? DescriptionRaw,
    System.TimeSpan Duration,
    SybeNix.Runtime.Code.BusinessLogic.UserManagement.User? TestingUser,
    System.DateTime DateStarted,
    System.DateTime DateFinished,
    SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestHistoricalEvidence? HistoricalEvidence,
    string? AutomationEvidence,
    System.Collections.Generic.IReadOnlyList<TestResultItemAttributeSnapshot> Attributes)
{
    /// <summary>
    /// Captures only attributes whose plan change is flagged as changed and that the item can
    /// resolve; fields with no attribute on the item are dropped. A null attribute value is
    /// captured as an empty string, so restoring it writes an empty string rather than null.
    /// </summary>
    public static TestResultItemSnapshot Create(PlannedTestCaseResultItem item, TestLibraryPromotedAttributePlan attributePlan)
    {
        return new TestResultItemSnapshot(
            TestResultId: item.TestResultID,
            Description: item.GetDescription(),
            DescriptionRaw: item.GetDescriptionRaw(),
            Duration: item.Duration,
            TestingUser: item.TestingUser,
            DateStarted: item.DateStarted,
            DateFinished: item.DateFinished,
            HistoricalEvidence: RetestAnalysisService.CaptureHistoricalEvidence(item),
            AutomationEvidence: item.AutomationEvidence,
            Attributes: attributePlan.Changes
                .Where(change => change.IsChanged)
                .Select(change => item.GetAttribute(change.Field))
                .Where(attribute => attribute != null)
                .Select(attribute => new TestResultItemAttributeSnapshot(attribute!, attribute!.Value ?? string.Empty))
                .ToArray());
    }

    /// <summary>
    /// Re-applies the snapshot to the given item and stores it, together with the captured attributes.
    /// </summary>
    public void Restore(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem item)
    {
        // The result id is copied back too, so the stored row keeps the captured test result.
        item.TestResultID = this.TestResultId;
        // The raw description is assigned before the rendered one, and both take the captured
        // values as they are, including null.
        item.DescriptionRaw = this.DescriptionRaw;
        item.Description = this.Description;
        item.Duration = this.Duration;
        item.TestingUser = this.TestingUser;
        item.DateStarted = this.DateStarted;
        item.DateFinished = this.DateFinished;
        item.AutomationEvidence = this.AutomationEvidence;
        item.Store();

        // Each captured attribute is written back and stored on its own, after the item itself has
        // been stored.
        foreach (var attribute in this.Attributes)
        {
            attribute.Attribute.Value = attribute.Value;
            attribute.Attribute.Store();
        }

        // Historical evidence is put back last, once the item and its attribute values have been
        // stored. A null value is passed on unchanged.
        RetestAnalysisService.RestoreHistoricalEvidence(item, this.HistoricalEvidence);
    }
}

/// <summary>
/// Single promoted-attribute payload captured in the snapshot. Wraps the loaded
/// attribute row and its previous value so a later <see cref="TestResultItemSnapshot.Restore"/>
/// can put both back without re-querying attribute settings.
/// </summary>
internal sealed record TestResultItemAttributeSnapshot(
    SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute Attribute,
    string Value);
