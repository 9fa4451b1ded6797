namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// What QuickCapture wrote, and the handles a caller needs to keep working
    /// with the created objects.
    /// </summary>
    public sealed record QuickCaptureApiReceipt(
        int UnitCount,
        int CaseCount,
        int RowCount,
        int ItemId,
        string ItemKind,
        int[] CaseIds);
}
