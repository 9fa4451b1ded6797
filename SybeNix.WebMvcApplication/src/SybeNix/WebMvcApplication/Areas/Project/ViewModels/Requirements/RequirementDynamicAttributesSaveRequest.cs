/*
 * Save payload for dynamic attributes: the item's id and nullable kind, an expected fingerprint
 * string, and a list of id and nullable value pairs.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementDynamicAttributesSaveRequest
{
    public int Id { get; set; }
    public string? ItemKind { get; set; }
    public string ExpectedEditFingerprint { get; set; } = string.Empty;
    public List<RequirementDynamicAttributeSaveValue> Attributes { get; set; } = new();
}

public sealed class RequirementDynamicAttributeSaveValue
{
    public int Id { get; set; }
    public string? Value { get; set; }
}
