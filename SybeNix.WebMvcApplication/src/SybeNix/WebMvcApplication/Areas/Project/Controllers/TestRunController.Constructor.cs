using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExternalTools;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The run controller's own services and limits; the shared ones come from the base.
/// </summary>
public sealed partial class TestRunController : ProjectMvcBaseController
{
    /// <summary>
    /// Issues shown per bug tracker search, and planned cases prepared per synchronisation batch.
    /// </summary>
    private const int TestRunBugTrackerIssuePreviewLimit = 200;
    private const int MaximumExternalToolArtifactCount = 10;
    private const long MaximumExternalToolArtifactBytes = 25L * 1024L * 1024L;
    /// <summary>
    /// The local bridge keeps at most this many characters of a tool's output and of its errors.
    /// </summary>
    private const int MaximumExternalToolOutputLength = 128 * 1024;

    private readonly ILogger<TestRunController> _logger;

    public TestRunController(ILogger<TestRunController> logger, IMemoryCache memoryCache)
    {
        _logger = logger;
        LocalBridgeArtifactTickets = new LocalBridgeArtifactTicketStore(memoryCache);
    }
}
