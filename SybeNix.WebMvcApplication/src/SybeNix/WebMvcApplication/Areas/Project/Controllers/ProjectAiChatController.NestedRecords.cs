/*
 * Groups the record types the AI chat controller uses, including a public team query view request
 * whose Plan property is (de)serialized by a custom Newtonsoft.Json converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Context;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    private sealed partial record ActionTarget;

    /// <summary>
    /// Carries a context snapshot together with a nullable error text.
    /// </summary>
    private sealed record InitialProjectAiContext(
        ProjectAiContextSnapshot Snapshot,
        string? Error);

    private sealed record RequirementWordExportCandidate(
        string Kind,
        int Id,
        string Title,
        string Path);

    /// <summary>
    /// The property: target puts the converter attribute on the generated Plan property, where
    /// Newtonsoft.Json looks, rather than on the constructor parameter.
    /// </summary>
    public sealed record TeamQueryViewWebRequest(
        string Operation,
        Guid Id,
        long ExpectedRevision,
        string Name,
        Guid? OwnerId,
        long? RestoreRevision,
        [property: JsonConverter(typeof(QueryViewPlanJsonConverter))]
        JObject? Plan);
}
