/*
 * Defines four immutable data records for turning a finding from an exploratory session into a
 * test case. The request holds the chosen test unit and the text fields. The source holds the
 * finding with its entry revision, session state and optional evidence. The destination holds a
 * test unit with its title and path, and the target holds the created test case. The records hold
 * data only and contain no logic.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;

public sealed record ExploratoryFindingConversionRequest(
    Guid SessionId,
    Guid EntryId,
    Guid RequestId,
    int TargetTestUnitId,
    string Title,
    string Description,
    string Prerequisites,
    string Steps,
    string ExpectedResults)
{
    /// <summary>
    /// Declaring each property explicitly replaces the one the positional parameter would otherwise
    /// create, and it is initialized from that parameter. It stays init-only, so values are set at
    /// construction or through a with-expression.
    /// </summary>
    public Guid SessionId { get; init; } = SessionId;
    public Guid EntryId { get; init; } = EntryId;
    public Guid RequestId { get; init; } = RequestId;
    public int TargetTestUnitId { get; init; } = TargetTestUnitId;
    public string Title { get; init; } = Title;
    public string Description { get; init; } = Description;
    public string Prerequisites { get; init; } = Prerequisites;
    public string Steps { get; init; } = Steps;
    public string ExpectedResults { get; init; } = ExpectedResults;
}

public sealed record ExploratoryFindingConversionSource(
    Guid SessionId,
    Guid EntryId,
    long EntryRevision,
    string SessionTitle,
    ExploratorySessionState SessionState,
    string FindingText,
    ExploratoryEvidenceMetadata? Evidence)
{
    public Guid SessionId { get; init; } = SessionId;
    public Guid EntryId { get; init; } = EntryId;
    public long EntryRevision { get; init; } = EntryRevision;
    public string SessionTitle { get; init; } = SessionTitle;
    public ExploratorySessionState SessionState { get; init; } = SessionState;
    public string FindingText { get; init; } = FindingText;
    /// <summary>
    /// Evidence is the only member declared nullable, so a finding can come without evidence
    /// metadata.
    /// </summary>
    public ExploratoryEvidenceMetadata? Evidence { get; init; } = Evidence;
}

public sealed record ExploratoryFindingConversionDestination(
    int TestUnitId,
    string Title,
    string Path)
{
    public int TestUnitId { get; init; } = TestUnitId;
    public string Title { get; init; } = Title;
    public string Path { get; init; } = Path;
}

public sealed record ExploratoryFindingConversionTarget(
    int TestCaseId,
    Guid TestCaseUniqueId,
    int PrimaryVariantId,
    string CreatedRevisionId,
    string Title)
{
    public int TestCaseId { get; init; } = TestCaseId;
    public Guid TestCaseUniqueId { get; init; } = TestCaseUniqueId;
    public int PrimaryVariantId { get; init; } = PrimaryVariantId;
    public string CreatedRevisionId { get; init; } = CreatedRevisionId;
    public string Title { get; init; } = Title;
}
