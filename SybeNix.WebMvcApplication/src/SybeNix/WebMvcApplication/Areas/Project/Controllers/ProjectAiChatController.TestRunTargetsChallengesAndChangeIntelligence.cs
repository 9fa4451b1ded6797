/*
 * Builds the @ picker target lists, editor contexts and the answer-challenge endpoint that the
 * project AI chat uses for test-execution and change-intelligence capabilities. Test-run targets
 * come from per-family services, are looked up once per capability id and are returned as JSON
 * pages of at most 50 entries with a hasMore flag. Change-intelligence targets and contexts are
 * built from one editor model and pass the manage check and the stored-document validity check
 * first. The challenge action reads a JSON body, resolves the project and user, hands the work to
 * the chat service and turns its operation status into an HTTP result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using RuntimeWebMain.AI.ProjectChat;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Microsoft.AspNetCore.Mvc.Rendering;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Localization;
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    // Initializes a safe human chat target for a test hub.
    private static ActionTarget ToTestPlanningTarget(TestContainer item)
    {
        // Path falls back to the title and then to an empty string when FullVisualPath is null, so
        // the picker never gets a null path; the last argument is left null for hubs.
        return new ActionTarget(item.ID, item.Title ?? string.Empty, item.FullVisualPath ?? item.Title ?? string.Empty, TestContainerTargetKind, null);
    }

    // Initializes a safe human chat target for a test plan.
    private static ActionTarget ToTestPlanningTarget(TestPlan item)
    {
        // Test plans get the same path fallback as hubs, but with the test-plan target kind.
        return new ActionTarget(item.ID, item.Title ?? string.Empty, item.FullVisualPath ?? item.Title ?? string.Empty, TestPlanTargetKind, null);
    }

    /// <summary>
    /// Every branch asks its service for up to 51 targets and returns at most 50, so one extra
    /// result only sets hasMore. For example, 51 matches give 50 targets with hasMore true, and 30
    /// matches give 30 with hasMore false. truncated is false on every path.
    /// </summary>
    private static IActionResult TestRunActionTargets(Project project, User user, string capabilityId, string? query)
    {
        if (capabilityId == "project.test-run.create")
        {
            var targets = new TestRunCreationService().FindTargets(project, user, query, 51);
            return new OkObjectResult(new
            {
                truncated = false,
                hasMore = targets.Count > 50,
                targets = targets.Take(50).Select(item => new { item.Id, item.Title, item.Path, kind = TestPlanTargetKind })
            });
        }
        if (capabilityId == "project.test-result.update")
        {
            var targets = new TestResultItemService().FindTargets(project, user, query, 51);
            return new OkObjectResult(new
            {
                truncated = false,
                hasMore = targets.Count > 50,
                targets = targets.Take(50).Select(item => new { item.Id, item.Title, item.Path, kind = "test-result-target" })
            });
        }
        if (capabilityId == "project.quick-test-result.update")
        {
            var targets = new QuickTestResultService().FindTargets(project, user, query, 51);
            return new OkObjectResult(new
            {
                truncated = false,
                hasMore = targets.Count > 50,
                targets = targets.Take(50).Select(item => new { item.Id, item.Title, item.Path, kind = "quick-test-result-target" })
            });
        }
        // The upload, update and delete attachment capabilities share one target lookup and differ
        // only later, when the action runs.
        if (capabilityId is "project.test-result.attachment.upload" or "project.test-result.attachment.update" or "project.test-result.attachment.delete")
        {
            var targets = new TestResultAttachmentService().FindTargets(project, user, query, 51);
            return new OkObjectResult(new
            {
                truncated = false,
                hasMore = targets.Count > 50,
                targets = targets.Take(50).Select(item => new { item.Id, item.Title, item.Path, kind = "test-result-attachment-target" })
            });
        }
        if (capabilityId is "project.planning.attachment.upload" or "project.planning.attachment.update" or "project.planning.attachment.delete")
        {
            var targets = new PlanningAttachmentService().FindTargets(project, user, query, 51);
            // Planning attachments take their kind from each item, so one list can mix target
            // kinds, unlike the fixed kinds of the other branches.
            return new OkObjectResult(new
            {
                truncated = false,
                hasMore = targets.Count > 50,
                targets = targets.Take(50).Select(item => new { item.Id, item.Title, item.Path, kind = item.Kind })
            });
        }

        // Any capability id not matched above reaches the lifecycle service, and TestRunOperation
        // decides which operation's targets are listed.
        var operation = TestRunOperation(capabilityId);
        var runTargets = new TestRunLifecycleService().FindTargets(project, user, operation, query, 51);
        return new OkObjectResult(new
        {
            truncated = false,
            hasMore = runTargets.Count > 50,
            targets = runTargets.Take(50).Select(item => new { item.Id, item.Title, item.Path, kind = "test-run" })
        });
    }

    // Returns whether at least one low-risk test execution family has safe
    // targets.
    private static bool CanUseAnyTestRunAction(Project project, User user)
    {
        // A limit of 1 is enough here because only existence matters, and the checks return on the
        // first family that has a target.
        if (new TestRunCreationService().FindTargets(project, user, null, 1).Count > 0) return true;
        if (new TestResultItemService().FindTargets(project, user, null, 1).Count > 0) return true;
        if (new QuickTestResultService().FindTargets(project, user, null, 1).Count > 0) return true;
        if (new TestResultAttachmentService().FindTargets(project, user, null, 1).Count > 0) return true;
        if (new PlanningAttachmentService().FindTargets(project, user, null, 1).Count > 0) return true;
        var lifecycle = new TestRunLifecycleService();
        // Every lifecycle operation value is probed in turn, and Any stops at the first one that
        // finds a target.
        return Enum.GetValues<TestRunLifecycleOperation>().Any(operation => lifecycle.FindTargets(project, user, operation, null, 1).Count > 0);
    }

    private static TestRunLifecycleOperation TestRunOperation(string capabilityId)
    {
        // Delete is the fallback arm, so every id other than the four listed resolves to the
        // delete operation.
        return capabilityId switch
        {
            "project.test-run.update" => TestRunLifecycleOperation.Update,
            "project.test-run.clone" => TestRunLifecycleOperation.Clone,
            "project.test-run.finish" => TestRunLifecycleOperation.Finish,
            "project.test-run.reopen" => TestRunLifecycleOperation.Reopen,
            _ => TestRunLifecycleOperation.Delete
        };
    }

    // Challenges one displayed answer of a chat turn.
    [HttpPost("chats/{chatId:guid}/turns/{turnId:guid}/challenge")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> ChallengeTurnAnswer(Guid chatId, Guid turnId, CancellationToken cancellationToken)
    {
        // The body is read before any project lookup, so a missing or unreadable request gets 400
        // without touching authorization.
        var request = await ReadJsonAsync<AnswerChallengeRequest>(cancellationToken);
        if (request is null) return BadRequest();
        var validation = ProjectAuthorizationValidationContextFactory.ViewProject(HttpContext, SettingsSet, SharedObjects);
        var project = validation.Project;
        var user = validation.CurrentUser;
        // A project or user that can't be resolved yields 404 rather than 403.
        if (project is null || user is null) return NotFound();
        var result = new ProjectAiChatService(
            SharedObjects,
            SettingsSet,
            new RequestDevExpressReportLocalizationScope(),
            new MelneLiaLinkedChainMcpToolService(SharedObjects, CreateKnowledgeBaseFulltextRuntimeFactory().CreateSearchService(KnowledgeBaseFulltextSearchSource.ProjectChat)),
            new ProjectToolCapabilityContextService(SharedObjects, SettingsSet, HttpContext.RequestServices),
            HttpContext.RequestServices.GetRequiredService<ProjectAiRoutingService>())
            .ChallengeAnswer(project, user, chatId, turnId, request.AnswerText, request.RequestText, request.ConsistencyToken, cancellationToken);
        // The service's status is turned into HTTP: MethodNotAllowed becomes 409, and any status
        // not listed becomes 500.
        return result.StatusCode switch
        {
            ProjectAiChatOperationStatus.Forbidden => Forbid(),
            ProjectAiChatOperationStatus.NotFound => NotFound(),
            ProjectAiChatOperationStatus.MethodNotAllowed => StatusCode(StatusCodes.Status409Conflict),
            ProjectAiChatOperationStatus.BadRequest => BadRequest(),
            ProjectAiChatOperationStatus.Ok => Ok(result.Value),
            _ => StatusCode(StatusCodes.Status500InternalServerError)
        };
    }

    // Returns whether a succeeded turn holds no protocol-check rich result
    // and can therefore be challenged.
    private static bool CanChallenge(ProjectAiChatTurn turn) =>
        turn is { Status: ProjectAiChatTurnStatus.Succeeded } &&
        turn.Evidence.RichResults.All(result => result.Kind != ProjectAiChatRichResultKind.ProtocolCheck);

    // Renders the answer challenge URL with placeholders for the chat and
    // turn ids.
    private string CreateAnswerChallengeUrlTemplate()
    {
        // Two fixed, distinct GUIDs satisfy the route's guid constraints so the URL can be
        // generated; their text is then swapped for placeholders the client fills in.
        var chatId = new Guid("00000000-0000-0000-0000-000000000001");
        var turnId = new Guid("00000000-0000-0000-0000-000000000002");
        var url = Url.Action(nameof(ChallengeAnswer), new { chatId, turnId }) ?? string.Empty;
        // The replacement ignores case, so the placeholders are still found if the generated URL
        // writes the GUID in another letter case.
        return url.Replace(chatId.ToString(), "__chatId__", StringComparison.OrdinalIgnoreCase)
            .Replace(turnId.ToString(), "__turnId__", StringComparison.OrdinalIgnoreCase);
    }

    // Returns change manifests or mappings for the @ picker when the user
    // may manage change intelligence in the project.
    private IActionResult ChangeIntelligenceActionTargets(
        Project project,
        User user,
        string capabilityId,
        string? query)
    {
        // Users who can't manage change intelligence get 404 for the picker, the same answer as a
        // missing resource.
        if (!ProjectChangeIntelligenceController.CanManage(project, user))
        {
            return NotFound();
        }

        var isManifest = IsChangeManifestCapability(capabilityId);
        var isCreate = capabilityId is "project.change-manifest.create" or "project.change-mapping.create";
        // Both editor ids are null because only the manifest and mapping lists are needed here,
        // not an editor.
        var model = ChangeIntelligenceActionEditor.CreateModel(
            project,
            user,
            true,
            null,
            null);
        // A stored document that fails validation stops the picker with 409 before any list is
        // built.
        if (!model.StoredDocumentIsValid)
        {
            return Conflict();
        }
        // Create capabilities need no existing target, so they get an empty list. A null or
        // whitespace-only query counts as no filter, which keeps Contains from being called with
        // null.
        var objects = isCreate
            ? Array.Empty<object>()
            : isManifest
                ? model.Manifests
                    .Where(item => string.IsNullOrWhiteSpace(query)
                        || item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase))
                    .OrderByDescending(item => item.ChangedUtc)
                    .Take(51)
                    .Select(item => new
                    {
                        item.Id,
                        item.Title,
                        Path = $"{item.Title} · {item.SourceSystem} · {item.ExternalId} · {ProjectChangeIntelligenceWebLocalization.Status(item.Status)}",
                        kind = "change-manifest"
                    })
                    .ToArray<object>()
                : model.Mappings
                    .Where(item => string.IsNullOrWhiteSpace(query)
                        || item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase)
                        || item.PathPattern.Contains(query, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase)
                    .Take(51)
                    .Select(item => new
                    {
                        item.Id,
                        item.Title,
                        Path = $"{item.Title} · {item.PathPattern} · {item.VisibleRequirementCount + item.VisibleTestCaseCount} {ProjectAiChatLocalization.ChangeLinks}",
                        kind = "change-mapping"
                    })
                    .ToArray<object>();
        // For create capabilities truncated is true and targets is empty. Otherwise the same
        // 51-fetch, 50-show rule sets hasMore.
        return Ok(new
        {
            truncated = isCreate,
            hasMore = objects.Length > 50,
            targets = objects.Take(50)
        });
    }

    // Returns the editor context for one change manifest or mapping, or an
    // empty editor when a new one is created.
    private IActionResult ChangeIntelligenceActionContext(
        Project project,
        User user,
        string capabilityId,
        Guid? entityId)
    {
        if (!ProjectChangeIntelligenceController.CanManage(project, user))
        {
            return NotFound();
        }

        var isManifest = IsChangeManifestCapability(capabilityId);
        var isCreate = capabilityId is "project.change-manifest.create" or "project.change-mapping.create";
        // Create requests must carry no entity id, and every other capability needs a non-empty
        // one. An update without an id, or a create with one, gets 404.
        if ((isCreate && entityId.HasValue) || (!isCreate && (!entityId.HasValue || entityId.Value == Guid.Empty)))
        {
            return NotFound();
        }
        // Only the editor slot that matches the capability is filled: Guid.Empty for create, the
        // entity id otherwise. For example, change-mapping.update with id X passes null for the
        // manifest and X for the mapping.
        var model = ChangeIntelligenceActionEditor.CreateModel(
            project,
            user,
            true,
            isManifest ? (isCreate ? Guid.Empty : entityId) : null,
            isManifest ? null : (isCreate ? Guid.Empty : entityId));
        // Validity is checked before the editor lookup, so a broken stored document gives 409 even
        // when the requested id doesn't exist.
        if (!model.StoredDocumentIsValid)
        {
            return Conflict();
        }
        if (model.RequestedEditorNotFound)
        {
            return NotFound();
        }
        return isManifest
            ? ChangeManifestContext(model)
            : ChangeMappingContext(model);
    }

    // Returns the manifest editor snapshot together with the selectable
    // statuses.
    private IActionResult ChangeManifestContext(ProjectChangeIntelligenceIndexViewModel model)
    {
        // CreateModel may still leave the editor null, which is answered with 404.
        var editor = model.ManifestEditor;
        if (editor is null)
        {
            return NotFound();
        }
        // The model revision is sent with the snapshot. ChangedUtc is written with a literal Z and
        // no conversion, so the value must already be UTC. Changed paths are split on CR and LF
        // with blanks dropped and entries trimmed, so "a\r\n\r\n b " becomes ["a", "b"]. The
        // statuses list covers every manifest status value with its localized label.
        return Ok(new
        {
            model.Revision,
            kind = "change-manifest",
            manifest = new
            {
                editor.Id,
                editor.Title,
                editor.SourceSystem,
                editor.ExternalId,
                editor.BuildReference,
                editor.Branch,
                editor.CommitSha,
                changedUtc = editor.ChangedUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture),
                status = editor.Status.ToString(),
                paths = editor.ChangedPathsText.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            },
            statuses = Enum.GetValues<ProjectChangeManifestStatus>().Select(value => new
            {
                value = value.ToString(),
                label = ProjectChangeIntelligenceWebLocalization.Status(value)
            })
        });
    }

    // Returns the mapping editor snapshot together with its requirement and
    // test-case choices.
    private IActionResult ChangeMappingContext(ProjectChangeIntelligenceIndexViewModel model)
    {
        var editor = model.MappingEditor;
        if (editor is null)
        {
            return NotFound();
        }
        // The requirement and test-case choices are projected alike through ChangeOption, so the
        // client gets the same shape for both lists.
        return Ok(new
        {
            model.Revision,
            kind = "change-mapping",
            mapping = new { editor.Id, editor.Title, editor.PathPattern, editor.Component },
            requirements = editor.Requirements.Select(ChangeOption),
            testCases = editor.TestCases.Select(ChangeOption)
        });
    }

    // Projects one requirement or test-case choice of a mapping.
    private static object ChangeOption(ProjectChangeObjectOptionViewModel item)
    {
        // IsSelected tells the client which choices the mapping already links, so it can pre-check
        // them.
        return new
        {
            item.Id,
            item.Title,
            item.IsSelected
        };
    }
}
