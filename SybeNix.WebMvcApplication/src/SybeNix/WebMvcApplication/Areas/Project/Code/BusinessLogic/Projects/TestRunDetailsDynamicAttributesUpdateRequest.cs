/*
 * Update request for a run's dynamic attributes; Attributes defaults to empty and the expected
 * fingerprint may be null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class TestRunDetailsDynamicAttributesUpdateRequest
{
    public int TestRunId { get; set; }
    public string? ExpectedEditFingerprint { get; set; }
    public IReadOnlyCollection<TestRunDetailsDynamicAttributeSaveValue> Attributes { get; set; } = [];
}
