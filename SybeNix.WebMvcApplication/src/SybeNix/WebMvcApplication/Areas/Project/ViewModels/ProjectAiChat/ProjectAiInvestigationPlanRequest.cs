/*
 * Holds a chat question with an idempotency key, and a separate confirmation that lists the
 * selected step ids. All values are init-only and default to empty.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat
{
    /// <summary>Project-owned full-page chat request.</summary>
    public sealed class ProjectAiInvestigationPlanRequest
    {
        public string Question { get; init; } = string.Empty;

        public string IdempotencyKey { get; init; } = string.Empty;
    }

    /// <summary>Project-owned investigation start confirmation.</summary>
    public sealed class ProjectAiInvestigationStartRequest
    {
        public IReadOnlyList<string> SelectedStepIds { get; init; } = Array.Empty<string>();
    }
}
