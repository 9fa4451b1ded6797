/*
 * Immutable records describe one page of a test library table: its rows, column definitions, a
 * creation flag, a total count and a scope title. A per-row outcome record carries either a
 * rejection code or the saved row with an optional undo revision.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

internal sealed record LibraryTableRow(int Id, string Number, string Title, string Description, string Prerequisites, string Steps, string Expected,
    int DurationSeconds, string Unit, DateTime? ModifiedAt, string ModifiedBy, bool IsQuick, string Fingerprint, string Revision,
    string[] Editable, Dictionary<string, string> Locked, Dictionary<string, object> Values);

internal sealed record LibraryTablePage(LibraryTableRow[] Rows, LibraryTableColumn[] Columns, bool CanCreate, int TotalCount, string ScopeTitle);

internal sealed record LibraryTableColumn(string Key, string Caption, string Kind, string[] Options);

internal sealed record LibraryTableResult(int Id, bool Success, string Code, LibraryTableRow Row, string UndoRevision)
{
    /// <summary>
    /// A rejection carries only the id and code and leaves Row null, so callers must check Success
    /// before reading Row.
    /// </summary>
    internal static LibraryTableResult Reject(int id, string code) => new LibraryTableResult(id, false, code, null!, null);
    /// <summary>
    /// The result's Id is taken from the saved row, and Code stays null.
    /// </summary>
    internal static LibraryTableResult Saved(LibraryTableRow row, string undo = null) => new LibraryTableResult(row.Id, true, null, row, undo);
}
