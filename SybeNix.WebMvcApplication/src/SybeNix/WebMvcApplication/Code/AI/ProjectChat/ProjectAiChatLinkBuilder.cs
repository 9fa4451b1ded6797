using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>Builds current-project MVC deep links without exposing arbitrary navigation targets.</summary>
public sealed class ProjectAiChatLinkBuilder : IProjectAiChatLinkBuilder
{
    private readonly LinkGenerator linkGenerator;
    private readonly IHttpContextAccessor httpContextAccessor;

    /// <summary>Initializes a project deep-link builder.</summary>
    public ProjectAiChatLinkBuilder(
        LinkGenerator linkGenerator,
        IHttpContextAccessor httpContextAccessor)
    {
        this.linkGenerator = linkGenerator;
        this.httpContextAccessor = httpContextAccessor;
    }

    /// <summary>Builds the project overview link.</summary>
    public string ProjectHome() => Build("Index", "Home", new { area = "Project" });
    /// <summary>Builds the requirement browser link.</summary>
    public string Requirements() => Build("Index", "Requirements", new { area = "Project" });
    /// <summary>Builds a requirement folder link.</summary>
    public string RequirementFolder(int id) => Build("Folder", "Requirements", new { area = "Project", id });
    /// <summary>Builds a requirement document link.</summary>
    public string RequirementDocument(int id) => Build("Document", "Requirements", new { area = "Project", id });
    /// <summary>Builds a requirement link.</summary>
    public string Requirement(int id) => Build("Chapter", "Requirements", new { area = "Project", id });
    /// <summary>Builds the test library link.</summary>
    public string TestLibrary() => Build("Index", "TestLibrary", new { area = "Project" });
    /// <summary>Builds a test unit link.</summary>
    public string TestUnit(int id) => Build("Unit", "TestLibrary", new { area = "Project", id });
    /// <summary>Builds a test case link.</summary>
    public string TestCase(int id) => Build("Case", "TestLibrary", new { area = "Project", id });
    /// <summary>Builds the test planning and execution workbench link.</summary>
    public string TestPlansAndRuns() => Build("Index", "TestRuns", new { area = "Project" });
    /// <summary>Builds the project-local release and environment link.</summary>
    public string ProjectEnvironments() => Build("Index", "ProjectEnvironments", new { area = "Project" });
    /// <summary>Builds a test plan link.</summary>
    public string TestPlan(int id) => Build("Index", "TestRuns", new { area = "Project", testPlanId = id });
    /// <summary>Builds a test run link.</summary>
    public string TestRun(int id) => Build("Details", "TestRun", new { area = "Project", id });
    /// <summary>Builds the project user roster link.</summary>
    public string ProjectUsers() => Build("Index", "ProjectUsers", new { area = "Project" });
    /// <summary>Builds the project release-context link.</summary>
    public string ReleaseContexts() => Build("Index", "ProjectReleaseContexts", new { area = "Project" });
    /// <summary>Builds the project change-intelligence link.</summary>
    public string ChangeIntelligence() => Build("Index", "ProjectChangeIntelligence", new { area = "Project" });
    /// <summary>Builds an internal attachment preview link by opaque attachment ID.</summary>
    public string Attachment(int id) => $"/project/attachment-preview/preview/{id}";
    public string DashboardResult(int id) => $"/project/performed-tests?focusKind=result&focusId={id}";

    private string Build(string action, string controller, object values)
    {
        // Without a current request there are no ambient route values to build from, so an empty
        // string is returned instead of a link.
        if (httpContextAccessor.HttpContext is not { } context)
        {
            return string.Empty;
        }

        // GetPathByAction reuses ambient route values from the current request, so the project in
        // the current URL carries into the link. Links therefore stay within the current project,
        // and an unmatched route yields an empty string instead of null.
        return linkGenerator.GetPathByAction(
            context,
            action,
            controller,
            values) ?? string.Empty;
    }
}
