using Microsoft.AspNetCore.Mvc;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

/// <summary>
/// The attachments of an element with its title, or the answer (not found, forbidden) when the
/// lookup failed; Result is null on success.
/// </summary>
public sealed class AttachmentSourcesResult
{
    public AttachmentSourcesResult(IActionResult result)
    {
        Result = result;
    }

    public AttachmentSourcesResult(string title, List<AttachmentSource> attachments)
    {
        Title = title;
        Attachments = attachments;
    }

    public IActionResult? Result { get; }
    public string Title { get; } = string.Empty;
    public List<AttachmentSource> Attachments { get; } = [];
}
