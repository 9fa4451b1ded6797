using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

/// <summary>
/// Represents a test case recommended for an explicit retest.
/// </summary>
/// <remarks>
/// <see cref="Reasons"/> may contain more than one reason. <see cref="ReferenceVariantID"/> and
/// <see cref="ReferenceResultID"/> are server-only comparison state; neither is serialized to JSON.
/// </remarks>
public sealed class RetestCandidate
{
    /// <summary>Gets the test case title captured for display.</summary>
    public string Title { get; init; } = "";

    /// <summary>Gets the variant title captured for display and diagnostics.</summary>
    public string VariantTitle { get; init; } = "";

    /// <summary>Gets the previous result name for display; it is not execution evidence.</summary>
    public string PreviousResult { get; internal set; } = "";

    /// <summary>Gets the reasons why this candidate is recommended.</summary>
    public List<RetestReason> Reasons { get; } = [];

    /// <summary>Gets the requirement IDs that changed after the reference run.</summary>
    public List<int> ChangedRequirementIDs { get; } = [];

    /// <summary>Gets the directly changed predecessor case IDs.</summary>
    public List<int> ChangedPredecessorCaseIDs { get; } = [];

    /// <summary>
    /// Kept off the wire under both System.Text.Json and Newtonsoft.Json, so both attributes are
    /// needed; dropping either one would expose the reference variant through that serializer. It
    /// is set only inside this assembly while comparing against the reference run.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public int ReferenceVariantID { get; internal set; }

    /// <summary>
    /// Hidden from both serializers for the same reason as ReferenceVariantID. A client can
    /// therefore never send or change the result the comparison relied on, because a deserialized
    /// candidate always carries the default value here.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public int ReferenceResultID { get; internal set; }

    /// <summary>
    /// Kept off the wire under both serializers, like the reference IDs. The value is fixed at
    /// creation because it is init-only, so code that matches candidates by fingerprint (see
    /// PlannedTestCaseVariantCollection.SameFingerprint) can rely on it not changing afterwards.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public string Fingerprint { get; init; } = "";

    /// <summary>Gets whether a retest run can be created: the candidate's source could be read completely.</summary>
    public bool CanCreateRetest => !Reasons.Contains(RetestReason.SourceUnavailable);

    /// <summary>Gets the plan's template variant this candidate stands for; its ID is <see cref="TemplateVariantID"/>.</summary>
    [global::System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public PlannedTestCaseVariant PlannedRun => _plannedRun ??= Project.TestRunManager.GetPlannedTestCaseVariantByID(TemplateVariantID);

    internal Project Project { get; init; }

    private PlannedTestCaseVariant _plannedRun;

    /// <summary>
    /// Gets server-side directed predecessor prerequisite IDs. Reports derive predecessors from these IDs.
    /// </summary>
    public int[] PrerequisiteCaseIDs { get; init; } = [];

    /// <summary>Gets the current template variant ID.</summary>
    public int TemplateVariantID { get; init; }

    /// <summary>Gets the planned execution key for this candidate. It is not a stable authoring identity.</summary>
    public int PlannedTestCaseID { get; init; }

    /// <summary>Gets the distinct current test-case authoring ID.</summary>
    public int TestCaseID { get; init; }

    /// <summary>Gets the source variant ID from the reference run. It is not a stable authoring identity.</summary>
    public int TestCaseVariantID { get; init; }

    /// <summary>Gets the source case ID.</summary>
    public int SourceCaseID { get; internal set; }

    /// <summary>Gets whether the reference variant was FAILED.</summary>
    public bool SourceFailed { get; internal set; }

    /// <summary>Gets whether the reference variant was BLOCKED.</summary>
    public bool SourceBlocked { get; internal set; }

    /// <summary>Gets whether the reference variant was UNTESTED.</summary>
    public bool SourceUntested { get; internal set; }

    /// <summary>Gets whether at least one non-failed retest rule recommended this candidate.</summary>
    public bool Recommended => Reasons.Exists(r => r != RetestReason.Failed);

    /// <summary>Gets whether execution uses a newer template version than this library variant.</summary>
    public bool TemplateDiffersFromLibrary => Reasons.Contains(RetestReason.TemplateOutdated);

    /// <summary>Gets the selected reasons as localized report text.</summary>
    public string ReasonText => string.Join(Environment.NewLine, Reasons.ConvertAll(RetestAnalysisService.GetReasonText));
}

/// <summary>
/// Carries candidates plus the data captured while analyzing a plan.
/// </summary>
/// <remarks>
/// Do not mutate <see cref="Candidates"/> or <see cref="Warnings"/> after analysis returns.
/// </remarks>
public sealed class RetestAnalysis
{
    /// <summary>Gets the analyzed plan.</summary>
    public required TestPlan Plan { get; init; }

    /// <summary>Gets the reference run, or <c>null</c> when there is none.</summary>
    public TestRun? ReferenceRun { get; init; }

    /// <summary>Gets recommended, selectable, and non-recommended candidates.</summary>
    public required IReadOnlyList<RetestCandidate> Candidates { get; init; }

    /// <summary>Gets nondecisive warnings captured for the execution request.</summary>
    public IReadOnlyList<string> Warnings { get; init; } = [];

    /// <summary>Gets the requested target template variant IDs.</summary>
    public int[] TargetTemplateVariantIDs { get; init; }

    /// <summary>Gets the requested target environment ID.</summary>
    public int TargetEnvironmentID { get; init; }

    /// <summary>Gets the execution identity comparison token captured during analysis.</summary>
    public required string ComparisonToken { get; init; }

    /// <summary>Gets whether the overview started this analysis.</summary>
    public bool Dashboard { get; init; }

    /// <summary>Gets the session user captured during analysis.</summary>
    public User User { get; init; }
}

/// <summary>
/// Holds the selected retest candidates and the validation errors of the selection.
/// </summary>
/// <remarks>
/// <c>TestCaseVariantID</c> is a source-run variant identity. Execution
/// is executed against and compared with <c>TemplateVariantID</c>.
/// Any validation error makes <see cref="IsValid"/> false, also when another supplied ID matched a candidate.
/// </remarks>
public sealed class RetestSelection
{
    /// <summary>Gets the selected server-owned candidates.</summary>
    public required IReadOnlyList<RetestCandidate> Candidates { get; init; }

    /// <summary>Gets the template variant IDs in candidate order.</summary>
    public int[] TemplateVariantIDs => [.. Candidates.Select(c => c.TemplateVariantID)];

    /// <summary>Gets unique planned case IDs in candidate order.</summary>
    public int[] PlannedTestCaseIDs => [.. Candidates.Select(c => c.PlannedTestCaseID).Distinct()];

    /// <summary>Gets all validation errors.</summary>
    public required IReadOnlyList<string> Errors { get; init; }

    /// <summary>Gets whether at least one candidate was selected without validation errors.</summary>
    public bool IsValid => Errors.Count == 0 && Candidates.Count > 0;

    /// <summary>Gets the template IDs the client must submit for server validation.</summary>
    public IReadOnlyList<int> RequiredTemplateVariantIDs { get; init; } = [];
}

/// <summary>
/// Describes an execution run that covers an executable branch.
/// </summary>
/// <param name="VariantID">Library test-case variant ID selected for execution.</param>
/// <param name="PlannedTestCaseID">Planned case execution key.</param>
/// <param name="TestRunID">Run containing the executable branch; the client may supply it only as a hint.</param>
/// <param name="EnvironmentID">Environment whose branch coverage was proven by the run.</param>
/// <param name="StartedUtc">UTC start time of the execution used for freshness.</param>
/// <param name="Specification">Current planned-case specification.</param>
/// <param name="Requirements">Current requirement fingerprint.</param>
/// <param name="Variant">Current selected template-variant fingerprint.</param>
/// <param name="Prerequisites">Current normalized ordered prerequisite IDs and directed predecessor case/variant IDs.</param>
/// <param name="Complete">Whether the run considered this planned case complete.</param>
/// <param name="SchemaVersion">Version of the fingerprint contract; defaults to version 1.</param>
/// <param name="RequirementSources">Requirement ID and source-coordinate observations.</param>
/// <param name="TestingUserSamName">Server testing user identity when prepared with this evidence.</param>
public sealed record RetestExecutionEvidence(
    int VariantID,
    int PlannedTestCaseID,
    int TestRunID,
    int EnvironmentID,
    DateTime StartedUtc,
    string Specification,
    string Requirements,
    string Variant,
    string Prerequisites,
    bool Complete,
    int SchemaVersion = 1,
    IReadOnlyDictionary<int, string>? RequirementSources = null,
    string? TestingUserSamName = null);
