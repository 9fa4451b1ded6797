/*
 * Pairs a baseline asset record with the byte content kept for it.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

public sealed record LibraryBaselineAssetContent(
    LibraryBaselineAsset Asset,
    byte[] Content);
