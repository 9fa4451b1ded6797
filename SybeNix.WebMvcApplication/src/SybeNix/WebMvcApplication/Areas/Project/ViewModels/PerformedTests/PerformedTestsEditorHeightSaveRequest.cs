/*
 * Pairs an editor key with a height for saving from the HTML page. An unset request has an empty
 * key and a height of 0, and the type itself places no bounds on Height.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests
{
    /// <summary>Dieses Viewmodel wird mit der HTML-Oberfläche übergeben</summary>
    public sealed class PerformedTestsEditorHeightSaveRequest
    {
        public string EditorKey { get; set; } = string.Empty;

        public int Height { get; set; }
    }
}
