using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.QueryViews {
    /// <summary>
    /// Plan is read through QueryViewPlanJsonConverter instead of the default JObject handling. It
    /// stays null when the request carries no plan.
    /// </summary>
    public sealed record ProjectQueryViewRequest(
        string Question,
        string Name,
        [property: Newtonsoft.Json.JsonConverter( typeof( QueryViewPlanJsonConverter ) )]
        JObject? Plan,
        string? StepId
    );
}
