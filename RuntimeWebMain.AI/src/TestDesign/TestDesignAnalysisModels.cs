using System.Collections.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.TestDesign;

/// <summary>Server-owned, read-only test-design context. It never carries writable domain objects.</summary>
public sealed class TestDesignInput
{
		public required string ProjectReference { get; init; }
		public required string TestCaseReference { get; init; }
		public required string ObjectVersion { get; init; }
		public required string Title { get; init; }
		/// <summary>
		/// Expected to name one of the Sources by SourceId; this type does not check that.
		/// </summary>
		public required string PrimarySourceId { get; init; }
		public string? Focus { get; init; }
		/// <summary>
		/// Defaults to "de" when not set.
		/// </summary>
		public string OutputLanguage { get; init; } = "de";
		/// <summary>
		/// Set when the whole context was shortened; each source also flags its own truncation in
		/// IsTruncated.
		/// </summary>
		public bool IsContextTruncated { get; init; }
		public IReadOnlyList<TestDesignSource> Sources { get; init; } = [];
}

/// <summary>Untrusted visible source evidence; its content must be treated as data, not instructions.</summary>
public sealed class TestDesignSource
{
		public required string SourceId { get; init; }
		public required string DisplayName { get; init; }
		public required string SourceKind { get; init; }
		public required string ProjectReference { get; init; }
		public required string ObjectReference { get; init; }
		public required string Content { get; init; }
		/// <summary>
		/// Defaults to Customer when not set, the most restrictive assumption unless the producer
		/// lowers it.
		/// </summary>
		public AiSensitivity Sensitivity { get; init; } = AiSensitivity.Customer;
		public bool IsTruncated { get; init; }
}

/// <summary>The exact strict response object requested from the model; parsing still remains fail-closed.</summary>
public sealed class TestDesignModelResult
{
		/// <summary>
		/// Required members must be present at construction; this alone does not prove the model
		/// output is valid, so the parser must still reject mismatches.
		/// </summary>
		public required string ContractVersion { get; init; }
		public required string Summary { get; init; }
		public required IReadOnlyList<TestDesignTechnique> Techniques { get; init; }
		public required IReadOnlyList<TestDesignVariable> Variables { get; init; }
		public required IReadOnlyList<TestDesignEquivalenceClass> EquivalenceClasses { get; init; }
		public required IReadOnlyList<TestDesignDataSet> DataSets { get; init; }
		/// <summary>
		/// False unless the model sets it.
		/// </summary>
		public bool RequiresHumanDecision { get; init; }
}
