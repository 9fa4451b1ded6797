/*
 * Immutable positional record that bundles a parent unit id, mode, text, title, a preview flag and
 * a fingerprint into one value.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed record LibraryQuickCaptureRequest(
        int ParentUnitId,
        string Mode,
        string Text,
        string Title,
        bool Preview,
        string Fingerprint);
}
