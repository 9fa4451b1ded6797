/*
 * Immutable outcome of a library quick capture: an error, or counts, a fingerprint, an item and
 * its case ids and titles.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public sealed record LibraryQuickCaptureResult(
        string Error,
        int UnitCount,
        int CaseCount,
        int RowCount,
        string Fingerprint,
        int ItemId,
        string ItemKind,
        int[] CaseIds,
        string[] CaseTitles)
    {
        /// <summary>
        /// Only Error is set; counts and ItemId are zero, Fingerprint and ItemKind null, and both
        /// case arrays empty, not null.
        /// </summary>
        public static LibraryQuickCaptureResult Fail(string error) => new(
            error,
            0, 0, 0, null, 0, null, System.Array.Empty<int>(), System.Array.Empty<string>());
    }
}
