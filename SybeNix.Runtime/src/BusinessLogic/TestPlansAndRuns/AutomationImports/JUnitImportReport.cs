using System.Collections.Generic;

using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

/// <summary>External execution record telling what an automation run says about one case.</summary>
public sealed record JUnitImportCase(string ExternalCaseId, string Suite, string ClassName, string Name, JUnitImportOutcome Outcome, System.TimeSpan? Duration, System.DateTime? SourceStartedUtc, string Message)
{
	/// <summary>Optional stable key of the case.</summary>
	[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
	public string StableId { get; init; }

	/// <summary>Retry and attachment evidence kept with this execution record.</summary>
	[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
	public IReadOnlyList<AutomationAttempt> Attempts { get; init; }
}

/// <summary>One concrete run attempt and its size-bounded evidence references.</summary>
public sealed record AutomationAttempt(int Retry, string Status, double DurationSeconds, IReadOnlyList<string> EvidenceLinks, int OmittedEvidenceCount);

/// <summary>An imported external report: its payload hash and its cases.</summary>
public sealed record JUnitImportReport(string PayloadHash, IReadOnlyList<JUnitImportCase> Cases);
