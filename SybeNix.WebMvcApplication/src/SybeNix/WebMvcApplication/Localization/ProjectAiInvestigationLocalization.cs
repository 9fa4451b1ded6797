/*
 * Supplies the UI text for AI investigations. It covers the question form and source selection,
 * the running plan with its steps and budget, and the finished report with facts, metrics,
 * hypotheses and sources. Plain labels come straight from WorkflowText. Three methods translate
 * AiInvestigationStatus, AiInvestigationStepStatus and ProjectKnowledgeOperation values into
 * display text, reusing these labels where they overlap. The properties ending in Format return
 * raw templates and leave filling the placeholders to the caller.
 */
using RuntimeWebMain.AI.Investigations;
using RuntimeWebMain.AI.ProjectKnowledge;
namespace SybeNix.WebMvcApplication.Localization;
/// <summary>
/// Holds no state: every property reads WorkflowText afresh on each access, so there is nothing to
/// initialise or reset.
/// </summary>
public static class ProjectAiInvestigationLocalization {
    public static string Investigate => WorkflowText.ProjectAiInvestigation_Investigate;
    public static string InvestigateQuestion => WorkflowText.ProjectAiInvestigation_InvestigateQuestion;
    public static string PreparingPlan => WorkflowText.ProjectAiInvestigation_PreparingPlan;
    public static string PlanFailed => WorkflowText.ProjectAiInvestigation_PlanFailed;
    public static string NotMapped => WorkflowText.ProjectAiInvestigation_NotMapped;
    public static string IdempotencyConflict => WorkflowText.ProjectAiInvestigation_IdempotencyConflict;
    public static string InvalidRequest => WorkflowText.ProjectAiInvestigation_InvalidRequest;
    public static string PageTitle => WorkflowText.ProjectAiInvestigation_PageTitle;
    public static string Eyebrow => WorkflowText.ProjectAiInvestigation_Eyebrow;
    public static string Intro => WorkflowText.ProjectAiInvestigation_Intro;
    public static string BackToChat => WorkflowText.ProjectAiInvestigation_BackToChat;
    public static string Question => WorkflowText.ProjectAiInvestigation_Question;
    public static string Plan => WorkflowText.ProjectAiInvestigation_Plan;
    public static string SelectSources => WorkflowText.ProjectAiInvestigation_SelectSources;
    public static string SelectAtLeastOne => WorkflowText.ProjectAiInvestigation_SelectAtLeastOne;
    public static string InternalProjectData => WorkflowText.ProjectAiInvestigation_InternalProjectData;
    public static string AuthorizedScope => WorkflowText.ProjectAiInvestigation_AuthorizedScope;
    public static string Start => WorkflowText.ProjectAiInvestigation_Start;
    public static string Resume => WorkflowText.ProjectAiInvestigation_Resume;
    public static string Cancel => WorkflowText.ProjectAiInvestigation_Cancel;
    public static string Running => WorkflowText.ProjectAiInvestigation_Running;
    public static string Draft => WorkflowText.ProjectAiInvestigation_Draft;
    public static string Succeeded => WorkflowText.ProjectAiInvestigation_Succeeded;
    public static string Cancelled => WorkflowText.ProjectAiInvestigation_Cancelled;
    public static string Failed => WorkflowText.ProjectAiInvestigation_Failed;
    /// <summary>
    /// ProgressFormat through ResultCountFormat are returned unformatted. Nothing in this class
    /// inserts values into them, so each caller must call string.Format itself and supply arguments
    /// that match the template's placeholders.
    /// </summary>
    public static string ProgressFormat => WorkflowText.ProjectAiInvestigation_ProgressFormat;
    public static string BudgetFormat => WorkflowText.ProjectAiInvestigation_BudgetFormat;
    public static string StepFormat => WorkflowText.ProjectAiInvestigation_StepFormat;
    public static string ResultLimitFormat => WorkflowText.ProjectAiInvestigation_ResultLimitFormat;
    public static string ResultCountFormat => WorkflowText.ProjectAiInvestigation_ResultCountFormat;
    public static string Fields => WorkflowText.ProjectAiInvestigation_Fields;
    public static string Filters => WorkflowText.ProjectAiInvestigation_Filters;
    public static string NoFilters => WorkflowText.ProjectAiInvestigation_NoFilters;
    public static string Report => WorkflowText.ProjectAiInvestigation_Report;
    public static string Facts => WorkflowText.ProjectAiInvestigation_Facts;
    public static string Metrics => WorkflowText.ProjectAiInvestigation_Metrics;
    public static string Interpretations => WorkflowText.ProjectAiInvestigation_Interpretations;
    public static string Hypotheses => WorkflowText.ProjectAiInvestigation_Hypotheses;
    public static string NextChecks => WorkflowText.ProjectAiInvestigation_NextChecks;
    public static string Sources => WorkflowText.ProjectAiInvestigation_Sources;
    public static string Limitations => WorkflowText.ProjectAiInvestigation_Limitations;
    public static string NoFacts => WorkflowText.ProjectAiInvestigation_NoFacts;
    public static string OpenSource => WorkflowText.ProjectAiInvestigation_OpenSource;
    public static string RequestFailed => WorkflowText.ProjectAiInvestigation_RequestFailed;
    public static string Busy => WorkflowText.ProjectAiInvestigation_Busy;
    public static string RecentInvestigations => WorkflowText.ProjectAiInvestigation_RecentInvestigations;
    public static string NoInvestigations => WorkflowText.ProjectAiInvestigation_NoInvestigations;
    public static string OpenInvestigation => WorkflowText.ProjectAiInvestigation_OpenInvestigation;
    public static string CancelConfirmTitle => WorkflowText.ProjectAiInvestigation_CancelConfirmTitle;
    public static string CancelConfirmText => WorkflowText.ProjectAiInvestigation_CancelConfirmText;
    public static string KeepRunning => WorkflowText.ProjectAiInvestigation_KeepRunning;
    /// <summary>
    /// Maps each run status to the shared labels declared above. Any value outside the five named
    /// members falls back to its enum name.
    /// </summary>
    public static string Status(AiInvestigationStatus status) => status switch {
        AiInvestigationStatus.Draft => Draft, AiInvestigationStatus.Running => Running,
        AiInvestigationStatus.Succeeded => Succeeded, AiInvestigationStatus.Cancelled => Cancelled,
        AiInvestigationStatus.Failed => Failed, _ => status.ToString()
    };
    /// <summary>
    /// Steps have their own keys for Planned, Running, Succeeded and Skipped, but they reuse the
    /// run-level Failed and Cancelled properties. Editing those two texts therefore changes both
    /// run and step displays. Running here resolves to the step key, not to the run-level Running
    /// property.
    /// </summary>
    public static string StepStatus(AiInvestigationStepStatus status) => status switch {
        AiInvestigationStepStatus.Planned => WorkflowText.ProjectAiInvestigation_StepStatus_Planned,
        AiInvestigationStepStatus.Running => WorkflowText.ProjectAiInvestigation_StepStatus_Running,
        AiInvestigationStepStatus.Succeeded => WorkflowText.ProjectAiInvestigation_StepStatus_Succeeded,
        AiInvestigationStepStatus.Skipped => WorkflowText.ProjectAiInvestigation_StepStatus_Skipped,
        AiInvestigationStepStatus.Failed => Failed,
        AiInvestigationStepStatus.Cancelled => Cancelled,
        _ => status.ToString()
    };
    /// <summary>
    /// Only Count, List, Search and Group have translations; any other operation is shown by its
    /// enum name.
    /// </summary>
    public static string Operation(ProjectKnowledgeOperation operation) => operation switch {
        ProjectKnowledgeOperation.Count => WorkflowText.ProjectAiInvestigation_Operation_Count,
        ProjectKnowledgeOperation.List => WorkflowText.ProjectAiInvestigation_Operation_List,
        ProjectKnowledgeOperation.Search => WorkflowText.ProjectAiInvestigation_Operation_Search,
        ProjectKnowledgeOperation.Group => WorkflowText.ProjectAiInvestigation_Operation_Group,
        _ => operation.ToString()
    };
}
