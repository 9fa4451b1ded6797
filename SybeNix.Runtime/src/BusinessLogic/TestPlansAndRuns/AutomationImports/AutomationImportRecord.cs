using System;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

/// <summary>Storage row for an automation import, its state and outcome.</summary>
public sealed record AutomationImportRecord(Guid Id, int TestRunId, string RequestHash, DateTime ImportedUtc, int ImporterUserId, string ManifestJson, string State, string OutcomeJson);
