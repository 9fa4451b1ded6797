/*
 * Turns a launchable prepared workbench result into a project-area path, with the capability id
 * and handoff value appended as query parameters. Build picks a listing page when the result still
 * needs context. Otherwise it picks a capability-specific target: the single snapshot reference's
 * URL, a test-run selection route built from the context references, or the test-plan page. Paths
 * come from LinkGenerator against the current HttpContext, and any path outside "/project/" is
 * dropped.
 */
using Microsoft.AspNetCore.Routing;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.Workbenches;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.Workbenches;

public sealed class AiWorkbenchTargetLinkBuilder
{
    private readonly LinkGenerator _links;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public AiWorkbenchTargetLinkBuilder(
        LinkGenerator links,
        IHttpContextAccessor httpContextAccessor)
    {
        _links = links;
        _httpContextAccessor = httpContextAccessor;
    }

    public string? Build(
        AiWorkbenchPrepareResult prepared,
        Project project,
        User user,
        string handoffTicket)
    {
        ArgumentNullException.ThrowIfNull(prepared);

        var context = _httpContextAccessor.HttpContext;
        // Null means no link: the result cannot launch, there is no current request, or the
        // handoff value is blank.
        if (!prepared.CanLaunch
            || context is null
            || string.IsNullOrWhiteSpace(handoffTicket))
        {
            return null;
        }

        // NeedsContext results go to a listing page where the user can pick the missing context,
        // instead of to a specific item.
        var targetPath = prepared.Status == AiWorkbenchPrepareStatus.NeedsContext
            ? BuildSelectionPath(
                context,
                prepared.Capability.CapabilityId)
            : BuildPreparedPath(context, prepared, project, user);
        if (string.IsNullOrWhiteSpace(targetPath)
            || !targetPath.StartsWith("/project/", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return Microsoft.AspNetCore.WebUtilities.QueryHelpers.AddQueryString(
            targetPath,
            new Dictionary<string, string?>
            {
                ["aiWorkbench"] = prepared.Capability.CapabilityId,
                ["handoff"] = handoffTicket
            });
    }

    private string? BuildPreparedPath(
        HttpContext context,
        AiWorkbenchPrepareResult prepared,
        Project project,
        User user)
    {
        // The four single-item capabilities jump straight to the URL of the snapshot's only
        // reference. No snapshot or no reference yields null, and Build then returns null.
        return prepared.Capability.CapabilityId switch
        {
            "project.ai-workbench.requirement-review.prepare"
                or "project.ai-workbench.test-generation.prepare"
                or "project.ai-workbench.test-case-review.prepare"
                or "project.ai-workbench.test-design.prepare" =>
                    prepared.ContextSnapshot?.References.SingleOrDefault()?.Url,
            "project.ai-workbench.test-selection.prepare" =>
                BuildTestSelectionPath(context, prepared, project, user),
            "project.ai-workbench.test-planning.prepare" =>
                BuildTestPlanningPath(context, prepared),
            _ => null
        };
    }

    private string? BuildSelectionPath(
        HttpContext context,
        string capabilityId)
    {
        // An unrecognised capability id maps to null, which Build turns into no link.
        return capabilityId switch
        {
            "project.ai-workbench.requirement-review.prepare"
                or "project.ai-workbench.test-generation.prepare" =>
                    Path(context, "Index", "Requirements"),
            "project.ai-workbench.test-case-review.prepare"
                or "project.ai-workbench.test-design.prepare" =>
                    Path(context, "Index", "TestLibrary"),
            "project.ai-workbench.test-selection.prepare" =>
                Path(context, "AiTestSelection", "TestRuns"),
            "project.ai-workbench.test-planning.prepare" =>
                Path(context, "Index", "ProjectAiTestPlans"),
            _ => null
        };
    }

    private string? BuildTestSelectionPath(
        HttpContext context,
        AiWorkbenchPrepareResult prepared,
        Project project,
        User user)
    {
        var route = new RouteValueDictionary { ["area"] = "Project" };
        // Requirement and release_context ids are copied as they are. If the same entity appears
        // more than once, the later reference overwrites the earlier one.
        foreach (var reference in prepared.Context?.References ?? Array.Empty<ProjectAiContextReference>())
        {
            if (string.Equals(reference.Entity, "requirement", StringComparison.OrdinalIgnoreCase))
            {
                route["requirementId"] = reference.Id;
                continue;
            }

            if (string.Equals(reference.Entity, "release_context", StringComparison.OrdinalIgnoreCase))
            {
                route["releaseContextId"] = reference.Id;
                continue;
            }

            // A test_plan reference is skipped unless its id is plain digits.
            if (!string.Equals(reference.Entity, "test_plan", StringComparison.OrdinalIgnoreCase)
                || !int.TryParse(
                    reference.Id,
                    NumberStyles.None,
                    CultureInfo.InvariantCulture,
                    out var testPlanId))
            {
                continue;
            }

            // Only plans returned for this user are matched, and the route carries the plan's Hash
            // as "h" rather than its numeric id.
            var testPlan = new TestPlanController(project)
                .GetAllTestPlansForUser(user)
                .FirstOrDefault(item => item.ID == testPlanId);
            if (testPlan is not null)
            {
                route["h"] = testPlan.Hash;
            }
        }

        return _links.GetPathByAction(context, "AiTestSelection", "TestRuns", route);
    }

    private string? BuildTestPlanningPath(
        HttpContext context,
        AiWorkbenchPrepareResult prepared)
    {
        // Only the first release_context reference is used; without one, the page opens with no
        // route values.
        var releaseContext = prepared.Context?.References.FirstOrDefault(reference =>
            string.Equals(
                reference.Entity,
                "release_context",
                StringComparison.OrdinalIgnoreCase));
        return Path(
            context,
            "Index",
            "ProjectAiTestPlans",
            releaseContext is { } reference ? new { releaseContextId = reference.Id } : null);
    }

    private string? Path(
        HttpContext context,
        string action,
        string controller,
        object? values = null)
    {
        var route = values is null
            ? new RouteValueDictionary()
            : new RouteValueDictionary(values);
        // The area is set after the caller's values are copied, so it is always Project even if
        // the values supplied another area.
        route["area"] = "Project";
        return _links.GetPathByAction(context, action, controller, route);
    }
}
