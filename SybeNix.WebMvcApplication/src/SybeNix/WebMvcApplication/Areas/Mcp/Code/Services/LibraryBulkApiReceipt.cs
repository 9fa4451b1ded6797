using System;

using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// Result of a bulk library mutation through the API: the request id, the
    /// number of affected rows, whether the change can be undone, and the rows.
    /// </summary>
    public sealed record LibraryBulkApiReceipt(
        Guid RequestId,
        int Total,
        bool CanUndo,
        LibraryBulkRow[] Rows);
}
