/*
 * Immutable result types for defect comment and status workflows; each single result reports
 * success only when its code is Succeeded. A batch summary carries counts and per-link errors, and
 * a dedicated exception reports an external issue that was created but could not be linked.
 */
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker {
  public sealed record DefectCommentResult(
    DefectWorkflowCode Code,
    DefectLinkOwner Owner,
    BugTrackerItem Link,
    bool Changed) {
    public bool IsSuccess => Code == DefectWorkflowCode.Succeeded;
    }

  public sealed record DefectStatusResult(
    DefectWorkflowCode Code,
    DefectLinkOwner Owner,
    BugTrackerItem Link,
    string BeforeState,
    string AfterState,
    bool Changed) {
    public bool IsSuccess => Code == DefectWorkflowCode.Succeeded;
    }

  public sealed record DefectStatusBatchError(
    int LinkId,
    string DisplayId,
    DefectWorkflowCode Code);

  public sealed record DefectStatusBatchResult(
    int Count,
    int ChangedCount,
    int UnchangedCount,
    IReadOnlyList<DefectStatusBatchError> Errors);

  public sealed class DefectExternalIssueCreatedException : InvalidOperationException {
    /// <summary>
    /// The display id goes into the message and also stays readable on its own, with the original
    /// failure kept as InnerException.
    /// </summary>
    public DefectExternalIssueCreatedException(string issueDisplayId, Exception inner)
      : base($"The external issue {issueDisplayId} was created, but it could not be linked.", inner) {
      IssueDisplayId = issueDisplayId;
    }

    public string IssueDisplayId { get; }
    }
  }
