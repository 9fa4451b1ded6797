/*
 * View and edit models for admin AI access settings: a default effect for the whole scope, plus
 * per-login rules that carry an allow or deny effect. A new scope starts at Allow, while a new
 * rule starts at Deny.
 */
using System.ComponentModel.DataAnnotations;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminAiAccessScopeEditModel
{
    public AiAccessEffect DefaultEffect { get; set; } = AiAccessEffect.Allow;
}

public sealed class AdminAiAccessRuleEditModel
{
    public Guid RuleId { get; set; }

    /// <summary>
    /// Empty input fails validation with the localized "LoginNameRequired" message, and
    /// AiStringLength caps the name at 300 characters.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(AiWebLocalization), ErrorMessageResourceName = "LoginNameRequired")]
    [AiStringLength(300)]
    public string LoginName { get; set; } = string.Empty;

    public AiAccessEffect Effect { get; set; } = AiAccessEffect.Deny;
}

public sealed class AdminAiAccessRuleViewModel
{
    public Guid RuleId { get; init; }
    public string LoginName { get; init; } = string.Empty;
    public AiAccessEffect Effect { get; init; }
    public DateTime ModifiedUtc { get; init; }
}
