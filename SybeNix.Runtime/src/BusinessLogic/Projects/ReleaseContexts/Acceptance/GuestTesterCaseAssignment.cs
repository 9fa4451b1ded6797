/*
 * Holds one case's title, variant counts, active invitation ids and internal assignee count;
 * RemainingVariants is TotalVariants minus CompletedVariants, so 10 and 4 give 6.
 */
using System;
using System.Collections.Generic;
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
public sealed record GuestTesterCaseAssignment(int CaseId, string Title, int CompletedVariants, int TotalVariants,
    IReadOnlyList<Guid> ActiveInvitationIds, int InternalAssigneeCount, int AssignableVariants)
{ public int RemainingVariants => TotalVariants - CompletedVariants; }
