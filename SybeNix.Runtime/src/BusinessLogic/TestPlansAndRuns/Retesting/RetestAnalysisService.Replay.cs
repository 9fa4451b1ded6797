/*
 * Resumes dashboard-driven creations and captures evidence when a run variant starts executing.
 * ReplayDashboardCreation finds an earlier creation by key. It returns its run only when the
 * provenance names the same source run and dashboard assignment. BeginExecution snapshots a run
 * variant and captures its evidence, marking it complete only when what the user is shown equals
 * the snapshot rows. BindExecution attaches that evidence to a result object for
 * PrepareEvidenceWrite to store.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using ZetaHtmlEditControl.Code.Html;

public static partial class RetestAnalysisService
{
    public static TestRun ReplayDashboardCreation(TestRun source, Guid key, DashboardRetestAssignment? wanted)
    {
        var p = source.Project;
        // Matches either a completed creation that already has provenance, or an archived creation
        // of the same plan. A pending creation matches neither.
        var row = p.DataQuerier.ExecuteRow(
            @"SELECT c.[TestRunID],c.[Completed],p.[Provenance] FROM [RetestCreations] c
            LEFT JOIN [RetestRunProvenance] p ON p.[TestRunID]=c.[TestRunID]
            WHERE c.[CreationKey]=@Key AND ((c.[Completed]=1 AND p.[TestRunID] IS NOT NULL)
                OR (c.[Completed]=@Archived AND c.[TestPlanID]=@Plan))",
            p.DataQuerier.CreateParameterCollection(
                p.DataQuerier.CreateParameter("@Key", key.ToString("D")),
                p.DataQuerier.CreateParameter("@Archived", ArchivedCreation),
                p.DataQuerier.CreateParameter("@Plan", source.TestPlanID)));
        // Returns null when there is nothing to replay, despite the non-nullable return type.
        if (row is null) return null!;
        if (RetestSnapshot.Int(row, "Completed") == ArchivedCreation)
            throw new RetestValidationException(Text("CreationArchived"));
        var runID = RetestSnapshot.Int(row, "TestRunID");
        var header = ReadHeader(RetestSnapshot.Str(row, "Provenance"), runID);
        // A missing header yields a null reference ID, which never equals the source run, so
        // unreadable provenance is rejected too.
        if (header?.ReferenceRunID != source.ID || !Equals(header.Dashboard, wanted))
            throw new RetestValidationException(Text("InvalidSelection"));
        return p.TestRunManager.GetTestRunByID(runID) ?? throw new RetestValidationException(Text("InvalidSelection"));
    }

    public static RetestExecutionEvidence? BeginExecution(PlannedTestCaseVariant variant, User? user = null)
    {
        var cache = variant.Project.DataQuerier.CacheManager;
        // Quick row and cell caches are dropped first, so the capture reads current quick data.
        cache.InvalidateData(["RunnableTestCaseQuickRows", "RunnableTestCaseQuickCells"]);
        var snapshot = new RetestSnapshot(variant.Project, default, variantID: variant.ID, user: user);
        var live = snapshot.Find("RunnableTestCaseVariants", variant.ID)
            ?? throw new InvalidOperationException(Text("InvalidContext"));
        var planned = snapshot.Find("RunnableTestCases", RetestSnapshot.Int(live, "RunnableTestCaseID"))
            ?? throw new InvalidOperationException(Text("InvalidContext"));
        // Only variants of run cases (positive TestRunID) can start an execution. Template rows
        // are rejected.
        if (RetestSnapshot.Int(planned, "TestRunID") <= 0)
            throw new InvalidOperationException(Text("InvalidContext"));

        var evidence = snapshot.Capture(planned, live);
        // The case's primary variant row is needed when this variant inherits texts from it.
        var primary = snapshot.Rows("RunnableTestCaseVariants", "RunnableTestCaseID",
            RetestSnapshot.Int(planned, "ID")).FirstOrDefault(row => RetestSnapshot.Int(row, "IsPrimary") != 0);
        return evidence with { Complete = evidence.Complete
            && DisplayedSpecificationMatches(variant, planned, live, primary) };
    }

    /// <summary>
    /// Compares, after normalization, the texts the variant and its planned case objects show with
    /// the snapshot's stored columns. Any difference means the capture does not describe what was
    /// executed.
    /// </summary>
    private static bool DisplayedSpecificationMatches(
        PlannedTestCaseVariant variant, DataRow planned, DataRow live, DataRow? primary = null)
    {
        var localCase = variant.PlannedTestCase;
        if (localCase is null || localCase.ID != RetestSnapshot.Int(planned, "ID")) return false;
        var fields = new[]
        {
            ("TestCasePrerequisitesDescription", variant.GetTestCasePrerequisitesDescription(ImageExpandMode.MakeNothing)!),
            ("TestCasePrerequisitesDescriptionRaw", variant.GetTestCasePrerequisitesDescriptionRaw(ImageExpandMode.MakeNothing)!),
            ("TestCaseTestStepsDescription", variant.GetTestCaseTestStepsDescription(ImageExpandMode.MakeNothing)!),
            ("TestCaseTestStepsDescriptionRaw", variant.GetTestCaseTestStepsDescriptionRaw(ImageExpandMode.MakeNothing)!),
            ("TestCaseExpectedResultsDescription", variant.GetTestCaseExpectedResultsDescription(ImageExpandMode.MakeNothing)!),
            ("TestCaseExpectedResultsDescriptionRaw", variant.GetTestCaseExpectedResultsDescriptionRaw(ImageExpandMode.MakeNothing)!),
            ("VariantValueIDs", variant.RawTestVariantValueIDs)
        };
        if (!fields.All(field => RetestSnapshot.Normalize(field.Item2) ==
                RetestSnapshot.Normalize(RetestSnapshot.Str(live, field.Item1)))
            || RetestSnapshot.Normalize(localCase.TestCaseTitle) != RetestSnapshot.Normalize(RetestSnapshot.Str(planned, "TestCaseTitle"))
            || RetestSnapshot.Normalize(localCase.TestCaseDescription) != RetestSnapshot.Normalize(RetestSnapshot.Str(planned, "TestCaseDescription"))
            || RetestSnapshot.Normalize(localCase.TestCaseDescriptionRaw) != RetestSnapshot.Normalize(RetestSnapshot.Str(planned, "TestCaseDescriptionRaw"))
            || RetestSnapshot.Normalize(localCase.PrerequisiteSnapshot) != RetestSnapshot.Normalize(RetestSnapshot.Str(planned, "PrerequisiteSnapshot")))
            return false;

        // A non-primary variant with any empty HTML text shows the primary's text instead, so the
        // primary object must also match its own row. The recursive call passes no primary, so it
        // stops after one level.
        if (primary is not null && RetestSnapshot.Int(primary, "ID") != variant.ID
            && fields.Any(field => field.Item1 != "VariantValueIDs"
            && SybeNixHtmlHelper.IsHtmlEmpty(field.Item2)))
            return localCase.PrimaryVariant is { } primaryVariant
                && DisplayedSpecificationMatches(primaryVariant, planned, primary);
        return true;
    }

    public static void BindExecution(DBObjectBase result, RetestExecutionEvidence evidence)
    {
        // Only result items and details can carry evidence. Binding again replaces the previous
        // entry.
        if (result is not (PlannedTestCaseResultItem or PlannedTestCaseResultItemDetail)) throw new ArgumentException(nameof(result));
        ExecutionBindings.Remove(result);
        ExecutionBindings.Add(result, new EvidenceBinding(evidence));
    }
}
