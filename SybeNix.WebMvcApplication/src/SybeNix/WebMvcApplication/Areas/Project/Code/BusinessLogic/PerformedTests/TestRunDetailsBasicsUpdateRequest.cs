/*
 * Holds the basic test run details a client submits for an update; both dates arrive as unparsed
 * strings, and only the fingerprint is nullable.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed class TestRunDetailsBasicsUpdateRequest
{
    public int TestRunId { get; set; }
    public string Title { get; set; }
    public string Environment { get; set; }
    public int State { get; set; }
    public string DateStarted { get; set; }
    public string DateFinished { get; set; }
    public string? ExpectedEditFingerprint { get; set; }
}
