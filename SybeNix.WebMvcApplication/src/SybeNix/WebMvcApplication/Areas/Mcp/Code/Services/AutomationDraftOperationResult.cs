/*
 * Immutable record for a draft operation's outcome, with an optional execution id and error code.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

internal sealed record AutomationDraftOperationResult(
    Guid? ExecutionId,
    string Status,
    RuntimeWebMain.AI.AutomationDraft.AutomationDraftFile File,
    string[] Gaps,
    string? ErrorCode);
