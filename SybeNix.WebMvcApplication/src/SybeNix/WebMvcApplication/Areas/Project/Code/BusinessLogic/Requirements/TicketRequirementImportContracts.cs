/*
 * Data records for importing tickets as requirements: a request, preview rows paired with a
 * fingerprint, a summary of created, updated, marked-missing and skipped counts, and an exception
 * that carries a code.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public sealed record TicketRequirementImportRequest(
    int DocumentId,
    string NewDocumentTitle,
    string SearchText,
    string IssueType,
    string[] IssueIds,
    string Fingerprint,
    string[] AcceptSourceIds,
    string Sprint = null,
    string IterationPath = null,
    string Label = null);

internal sealed record TicketRequirementImportRow(
    string Id,
    string Key,
    string Title,
    string Status,
    string Change,
    int? ChapterId,
    string Url);

internal sealed record TicketRequirementImportPreview(string Fingerprint, TicketRequirementImportRow[] Rows);

internal sealed record TicketRequirementImportResult(
    int DocumentId,
    int Created,
    int Updated,
    int MarkedMissing,
    int Skipped);

internal sealed class TicketRequirementImportException : Exception
{
    /// <summary>
    /// The code is also passed as the exception message, so both always hold the same string.
    /// </summary>
    public TicketRequirementImportException(string code) : base(code) => Code = code;

    internal string Code { get; }
}
