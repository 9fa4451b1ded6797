/*
 * Holds one file-extension-to-MIME-type pair as a plain settings object.
 */
namespace SybeNix.WebMvcApplication.Code.Services;

public sealed class AdditionalMimeMapEntry
{
    public string FileExtension { get; set; }
    public string MimeType { get; set; }
}
