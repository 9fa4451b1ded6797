/*
 * Form model of the retest page: the plan id and optional reference run id, an environment with
 * its select list, plan and reference lists, an optional analysis and token, and arrays of
 * selected and required ids.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class RetestViewModel
{
    public int PlanId { get; set; }
    public int? ReferenceRunId { get; set; }
    public string Environment { get; set; }
    public List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> Environments { get; set; } = new();
    public Dictionary<int, string?> RequirementSources { get; set; } = new();
    public List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> Plans { get; set; } = new();
    public List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> References { get; set; } = new();
    public SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestAnalysis? Analysis { get; set; }
    public string? Token { get; set; }
    public int[] Selected { get; set; } = [];
    /// <summary>
    /// The property is nullable but starts as an empty set, so it is null only when a caller
    /// assigns null.
    /// </summary>
    public HashSet<int>? ReadyTemplateVariantIds { get; set; } = new();
    public int[] Required { get; set; } = [];
    public bool AcceptOldTemplate { get; set; }
    public string Notice { get; set; }
}
