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
    )
    {
        // The planning request: the utterance with the earlier turns, the client's options and the
        // provider choice; Save or SaveName stores the planned view under that name.
        public string? Utterance { get; init; }
        public ProjectQueryViewTurn[]? History { get; init; }
        public string[]? Flags { get; init; }
        public JArray? DynamicOptions { get; init; }
        public int? Increment { get; init; }
        public string? ExecutionRetryKind { get; init; }
        public string? ExecutionRetryContextToken { get; init; }
        public string? Provider { get; init; }
        public string? Model { get; init; }
        public bool CorrectionBypassDailyAiCostLimit { get; init; }
        public bool? Save { get; init; }
        public string? SaveName { get; init; }
    }

    public sealed record ProjectQueryViewTurn(string Role, string Text);
}
