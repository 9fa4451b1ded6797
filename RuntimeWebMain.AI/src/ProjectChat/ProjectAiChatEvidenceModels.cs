using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.Glossary;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectChat;

public sealed record ProjectAiDefectLinkCandidate(
	string Key,
	string DisplayId,
	string State,
	string Url,
	bool IsVisible,
	string ObjectReference);

public sealed record ProjectAiChatEvidenceSet(
	ProjectAiChatIntent Intent,
	string ProjectReference,
	DateTime GeneratedUtc,
	IReadOnlyList<ProjectAiChatFact> Facts,
	IReadOnlyList<ProjectAiChatEvidenceSource> Sources,
	IReadOnlyList<string> Notes,
	int TotalMatchCount,
	bool IsTruncated)
{
	/// <summary>
	/// Collection properties default to empty lists, so an evidence set built without them yields
	/// no rich results or suggested actions rather than null.
	/// </summary>
	public IReadOnlyList<ProjectAiChatRichResult> RichResults { get; init; } = [];
	/// <summary>
	/// Context, answer passport and glossary resolution are nullable and stay null unless an
	/// initializer sets them.
	/// </summary>
	public ProjectAiContextSnapshot? Context { get; init; }
	public IReadOnlyList<ProjectAiChatSuggestedAction> SuggestedActions { get; init; } = [];
	public ProjectAiChatTurnOrigin TurnOrigin { get; init; }
	public AiAnswerPassport? AnswerPassport { get; init; }
	public ProjectGlossaryResolution? GlossaryResolution { get; init; }
}

/// <summary>
/// SourceIds refer to SourceId values of the evidence sources, tying each fact to what backs it.
/// </summary>
public sealed record ProjectAiChatFact(
	string FactId,
	string Text,
	IReadOnlyList<string> SourceIds);

public sealed record ProjectAiChatEvidenceSource(
	string SourceId,
	string DisplayName,
	string SourceKind,
	string ProjectReference,
	string ObjectReference,
	string Url,
	AiSensitivity Sensitivity = AiSensitivity.InternalProject)
{
	/// <summary>
	/// A source that names the object it stands for by that object's own source id (an answer challenge cites the
	/// sources of the answer it challenges); no sensitivity keeps the default. Internal, so that JSON reads
	/// a source through the record's own constructor.
	/// </summary>
	internal ProjectAiChatEvidenceSource(string Id, string DisplayName, string SourceKind, string ProjectReference,
		string SourceId, string Url, AiSensitivity? Sensitivity)
		: this(Id, DisplayName, SourceKind, ProjectReference, SourceId, Url, Sensitivity ?? AiSensitivity.InternalProject)
	{
	}
}
