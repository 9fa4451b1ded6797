/*
 * Settings for the web command palette: a storage key, a source selector and whether the
 * project-search shortcut is shown.
 */
namespace SybeNix.WebMvcApplication.ViewModels;

public sealed class WebCommandPaletteViewModel
{
    public required string StorageKey { get; init; }
    public required string SourceSelector { get; init; }
    public bool ShowProjectSearchShortcut { get; init; }
}
