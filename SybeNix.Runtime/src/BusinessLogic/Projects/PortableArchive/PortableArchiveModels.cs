/*
 * Defines a receipt of counts, an id map and omission strings, plus a coded exception.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;

public sealed record PortableArchiveReceipt(
    int LibraryFolders,
    int TestCases,
    int Variants,
    int Requirements,
    int Links,
    int Executions,
    int Files,
    int ImportedRunId,
    Dictionary<string, int> TargetIds,
    string[] Omissions);

/// <summary>
/// The code also serves as the exception message.
/// </summary>
public sealed class PortableArchiveException(string code, Exception? inner = null)
    : Exception(code, inner)
{
    public string Code { get; } = code;
}
