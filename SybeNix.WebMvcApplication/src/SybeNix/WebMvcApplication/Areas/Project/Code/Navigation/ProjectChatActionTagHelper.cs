/*
 * Hides a chat or query launcher link or button unless the project navigation model for the
 * current request allows it. An element opts in with one of two marker attributes. The helper
 * strips both markers from the output and builds the navigation model. It then suppresses the
 * element when the check for its marker fails.
 */
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.Logging;

using RuntimeWebMain.Services;

using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.Administration;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Navigation;

/// <summary>
/// This tag helper makes the My Work project AI chat launcher link follow the same server-side
/// visibility decision as the Chat navigation item.
/// </summary>
[HtmlTargetElement("a", Attributes = Marker)]
[HtmlTargetElement("button", Attributes = Marker)]
[HtmlTargetElement("a", Attributes = QueryMarker)]
public sealed class ProjectChatActionTagHelper(IHttpContextAccessor accessor, IAppSettings settings, IAppEnvironment environment, IProjectAppRepositories repositories, ILogger<ProjectChatActionTagHelper> logger, IMemoryCaching memoryCaching, IAuthorizationService authorization, ProjectAiChatAvailabilityService availability, ServerAdministrationStatusService administration) : TagHelper {
	const string Marker = "garravio-project-chat-action";
	const string QueryMarker = "garravio-project-query-action";

	public override async Task ProcessAsync(TagHelperContext context, TagHelperOutput output) {
		// This is read before the markers are removed, because removal would erase the only record
		// of which check applies.
		var requiredByQuery = output.Attributes.ContainsName(QueryMarker);
		output.Attributes.RemoveAll(Marker);
		output.Attributes.RemoveAll(QueryMarker);
		var model = await ProjectNavigationModelFactory.CreateAsync(accessor.HttpContext, accessor, settings, environment, repositories, logger, memoryCaching, authorization, availability, administration).ConfigureAwait(false);
		// The `!= true` comparison treats a null model as not allowed, so either marker suppresses
		// output then. A query-marked element needs CanAskQueryViews; any other needs a visible
		// primary item keyed "project-ai-chat".
		if (requiredByQuery ? model?.CanAskQueryViews != true : model?.VisiblePrimaryItems.Any(item => item.Key == "project-ai-chat") != true)
			output.SuppressOutput();
	}
}
