/*
 * Immutable request records for saving and undoing test library table rows; each row edit sends
 * the head and fingerprint it expects alongside its new values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public sealed record LibraryTableSaveRequest(
        int UnitId,
        bool IncludeDescendants,
        LibraryTableRowEdit[] Rows);

    /// <summary>
    /// Values holds JSON tokens, so a cell may carry any JSON type.
    /// </summary>
    public sealed record LibraryTableRowEdit(
        int Id,
        string ExpectedHead,
        string ExpectedFingerprint,
        string OperationId,
        Dictionary<string, JToken> Values);

    public sealed record LibraryTableUndoRequest(int Id, string ExpectedHead, string UndoRevision);
}
