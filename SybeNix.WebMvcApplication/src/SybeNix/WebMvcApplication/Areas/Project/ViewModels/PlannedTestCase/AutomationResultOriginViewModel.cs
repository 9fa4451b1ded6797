/*
 * Immutable positional record that describes where an automation result came from. Record equality
 * compares Attempts by list reference, not by content.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

public sealed record AutomationResultOriginViewModel(
    string Source,
    string BuildId,
    DateTime ImportedUtc,
    string Importer,
    DateTime? SourceStartedUtc,
    bool IsCurrent,
    IReadOnlyList<AutomationAttempt> Attempts);
