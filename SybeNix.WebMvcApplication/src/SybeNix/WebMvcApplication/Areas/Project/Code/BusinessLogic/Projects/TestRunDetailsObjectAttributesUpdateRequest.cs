/*
 * Update request for a run's object attributes that lists deleted ids and saved items separately;
 * both default to empty and the fingerprint is nullable.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class TestRunDetailsObjectAttributesUpdateRequest
{
    public int TestRunId { get; set; }
    public string? ExpectedEditFingerprint { get; set; }
    public IReadOnlyCollection<int> DeletedAttributeIds { get; set; } = [];
    public List<TestRunDetailsObjectAttributeSaveItem> Attributes { get; set; } = [];
}
