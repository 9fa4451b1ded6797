using System;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// A validated-but-not-written draft square.
    /// </summary>
    public sealed record QuickCaptureApiPreview(
        Guid PreviewToken,
        int UnitCount,
        int CaseCount,
        int RowCount);
}
