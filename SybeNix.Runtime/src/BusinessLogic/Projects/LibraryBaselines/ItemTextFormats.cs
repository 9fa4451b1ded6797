using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

/// <summary>
/// Values of LibraryBaselineItemContent.TextFormat: the name of the project's text editor mode.
/// </summary>
public static class ItemTextFormats
{
    public const string Html = nameof(TextEditorMode.Rich);
}
