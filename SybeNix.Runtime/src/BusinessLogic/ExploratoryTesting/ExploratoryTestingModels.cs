/*
 * Immutable records carry plan, session-list, session-detail and evidence data between callers,
 * and a dedicated exception reports failures as a code string.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;

public sealed record ExploratoryPlan(int Id, string Name, bool CanCreate);

public sealed record ExploratorySessionList(IReadOnlyList<ExploratorySession> Sessions, bool LimitReached);

public sealed record ExploratorySessionDetail(
    ExploratorySession Session,
    IReadOnlyList<ExploratoryEntry> Entries);

public sealed record ExploratoryEvidenceDownload(ExploratoryEvidenceMetadata Metadata, byte[] Bytes);

public sealed record ExploratoryEvidenceInput(string FileName, byte[] Bytes);

/// <summary>
/// The code is passed as the base exception message too, so Message and Code hold the same string.
/// </summary>
public sealed class ExploratoryTestingException(string code) : InvalidOperationException(code)
{
  public string Code { get; } = code;
}
