/*
 * Saves a requirement object's attributes: added or changed items, the ids of attributes to
 * delete, and the edit fingerprint the client expects to still match.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementObjectAttributesSaveRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; }

    public string ExpectedEditFingerprint { get; set; } = string.Empty;

    public List<RequirementObjectAttributeSaveItem> Attributes { get; set; } = new();

    public List<int> DeletedAttributeIds { get; set; } = new();
}
