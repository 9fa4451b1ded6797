/*
 * One mapping from a source field to a destination; the Want options are nullable bools, so null
 * stays distinct from false.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerImportMappingRequest
{
    public string Destination { get; set; }
    public string SourceField { get; set; }
    public bool? WantTrim { get; set; }
    public bool? WantHtmlEncode { get; set; }
    public bool? WantConvertLineBreaksToHtml { get; set; }
    public bool? WantDetectUrls { get; set; }
    public string NewAttributeFieldType { get; set; }
}
