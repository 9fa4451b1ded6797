/*
 * Gates project tools on the current project's settings. Used as an action filter, it answers with
 * 404 when the controller is not a ProjectMvcBaseController, when there is no current project, or
 * when the attribute's feature flag is off. The two static helpers apply the same settings to
 * change-impact requests and to capability ids, apart from the filter path.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Http;

/// <summary>
/// Blocks access to APIs and screens of disabled project tools
/// by answering with 404 Not Found.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
internal sealed class ProjectFeatureAttribute : ActionFilterAttribute
{
    /// <summary>
    /// Fixed for each attribute use, so one attribute guards exactly one feature.
    /// </summary>
    private readonly ProjectFeature feature;

    public ProjectFeatureAttribute(ProjectFeature feature)
    {
        this.feature = feature;
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Another controller type or no current project gives null settings, which is treated as
        // disabled.
        ProjectSettings? settings = (context.Controller as ProjectMvcBaseController)
            ?.GetCurrentProject()?.Settings;
        if (settings is null || !IsEnabled(settings, feature))
        {
            // Setting Result short-circuits the pipeline, so the action never runs.
            context.Result = new NotFoundResult();
        }
    }

    private static bool IsEnabled(ProjectSettings settings, ProjectFeature feature)
    {
        // Unmapped ProjectFeature values fall to false, so a new member stays blocked until added
        // here.
        return feature switch
        {
            ProjectFeature.Requirements => settings.RequirementsEnabled,
            ProjectFeature.ExploratoryTesting => settings.ExploratoryTestingEnabled,
            ProjectFeature.ReferenceBaselines => settings.ReferenceBaselinesEnabled,
            ProjectFeature.ReusableTestSteps => settings.ReusableTestStepsEnabled,
            ProjectFeature.LibraryHealth => settings.LibraryHealthEnabled,
            _ => false
        };
    }

    internal static bool AllowsChangeImpact(
        ProjectSettings settings,
        string sourceType,
        bool usesBaseline)
    {
        // Trace: "requirement" with usesBaseline true needs both ReferenceBaselinesEnabled and
        // RequirementsEnabled; "reusable-step" needs only ReusableTestStepsEnabled; any other
        // source type passes.
        return (!usesBaseline
                || sourceType != "requirement"
                || settings.ReferenceBaselinesEnabled)
            && (sourceType != "requirement" || settings.RequirementsEnabled)
            && (sourceType != "reusable-step" || settings.ReusableTestStepsEnabled);
    }

    internal static bool AllowsCapability(ProjectSettings settings, string? id)
    {
        // No id means no capability to gate.
        if (id is null)
        {
            return true;
        }

        // Exact ids come before prefix checks;
        // "project.requirement-chapter.review-settings.update" would otherwise match the
        // "project.requirement" prefix below and skip the EnableReview check.
        if (id is "project.comments.read" or "project.comments.add")
        {
            return settings.CommentsEnabled;
        }

        if (id == "project.requirement-chapter.review-settings.update")
        {
            return settings.RequirementsEnabled && settings.ReviewSettings.EnableReview;
        }

        // The prefix has no trailing dot, so it also covers ids such as
        // "project.requirement-chapter.…".
        if (id.StartsWith("project.requirement", StringComparison.Ordinal)
            || id is "project.test-case.requirement-link.create"
                or "project.test-case.requirement-link.delete"
                or "project.ai-workbench.requirement-review.prepare")
        {
            return settings.RequirementsEnabled;
        }

        if (id == "project.test-library.merge-cases")
        {
            return settings.LibraryHealthEnabled;
        }

        // Change impact covers both requirement and reusable-step sources, so either tool being on
        // is enough.
        if (id == "project.change-impact.read")
        {
            return settings.RequirementsEnabled
                || settings.ReusableTestStepsEnabled;
        }

        if (id.StartsWith("project.exploratory-testing.", StringComparison.Ordinal))
        {
            return settings.ExploratoryTestingEnabled;
        }

        if (id.StartsWith("project.library-baseline.", StringComparison.Ordinal)
            || id.StartsWith("project.standards.", StringComparison.Ordinal))
        {
            return settings.ReferenceBaselinesEnabled;
        }

        if (id.StartsWith("project.reusable-test-step.", StringComparison.Ordinal))
        {
            return settings.ReusableTestStepsEnabled;
        }

        // Any id not matched above is allowed unless it is a library-health id; for example
        // "project.test-case.read" gives true.
        return !id.StartsWith("project.library-health.", StringComparison.Ordinal)
            || settings.LibraryHealthEnabled;
    }
}
