/*
 * Handles the periodic POST an edit page sends while a test case, test unit, test plan, test run
 * or requirement item is open, and tells the caller who else holds that item. Pulse checks the
 * input, resolves the current project and active user, maps the kind to a container type, and
 * loads the item. It then records the caller in the shared memory cache through
 * ProjectEditPresence.Touch. A desktop lock on the item takes precedence over web editors.
 * Otherwise the first editor from Touch who is active and can read the item is reported. CanRead
 * and CanWrite pick tree or action controllers by item type to decide visibility and edit rights.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Editing;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Transient editing presence. One POST per edit-page pulse; reports another user
    /// editing the same entity, or an active desktop lock on it.
    /// </summary>
    [Authorize(Policy = "project")]
    [Area("Project")]
    [Route("project/edit-presence")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class ProjectEditPresenceController : ProjectMvcBaseController
    {
        /// <summary>
        /// The camelCase resolver makes Presence serialize as name, since and windowsLock.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// Name is null when a lock holder cannot be matched to an active user who can read the
        /// item, so the lock is reported without an identity. WindowsLock separates a desktop lock
        /// from a web editor.
        /// </summary>
        private sealed record Presence(string? Name, DateTimeOffset Since, bool WindowsLock);

        /// <summary>
        /// Presence lives in this process's memory cache, so separate server processes do not see
        /// each other's entries.
        /// </summary>
        private readonly IMemoryCache _cache;

        public ProjectEditPresenceController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectEditPresenceController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature,
            IMemoryCache cache) : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
            _cache = cache;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(4096)]
        public async Task<IActionResult> Pulse(string kind, int id, Guid editorId, bool active)
        {
            // editorId is passed to Touch next to the user id, so an empty Guid is rejected along
            // with non-positive ids.
            if (!ModelState.IsValid || id <= 0 || editorId == Guid.Empty)
            {
                return BadRequest();
            }

            var project = this.GetCurrentProject();
            var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
            // A missing project, an unknown or inactive user, or a shared demo visitor each get
            // 403.
            if (project is null || user is not { IsActive: true } || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            {
                return StatusCode(StatusCodes.Status403Forbidden);
            }

            // The using declaration disposes the scope when Pulse returns, on every exit path
            // below.
            using var operation = new ProjectRequestOperationScope(HttpContext, project, user.ID);
            // Maps the client's kind to a container name, for example "test-unit" to "TestSuits".
            // Requirement kinds map only when requirements are enabled; otherwise they become null
            // and lead to 404.
            var containerType = kind switch
            {
                "test-case" => "TestCases",
                "test-unit" => "TestSuits",
                "test-plan" => "TestPlans",
                "test-run" => "TestRuns",
                "requirement-folder" when project.Settings.RequirementsEnabled => "ReqFolders",
                "requirement-document" when project.Settings.RequirementsEnabled => "ReqDocuments",
                "requirement-chapter" when project.Settings.RequirementsEnabled => "ReqChapters",
                _ => null
            };
            // An unknown kind, a missing item, an item that is not ILockable and an unreadable
            // item all return the same 404, so the response does not show which check failed.
            if (containerType is null || project.LoadDynamicDBObject(id, containerType, false) is not { } item || item is not ILockable lockable || !CanRead(project, user, item))
            {
                return NotFound();
            }

            // The caller counts as active only if it asked to be and may edit the item, so a
            // read-only user sending active=true is recorded as inactive. Touch runs before the
            // lock check, so presence is recorded even when a desktop lock is returned.
            var editors = ProjectEditPresence.Touch(_cache, project.UniqueID, item.UniqueID, kind, id, user.ID, editorId, active && CanWrite(project, user, item), DateTimeOffset.UtcNow);
            // An active desktop lock wins over any web editor.
            if (project.LockManager.ReadActiveWindowsLock(lockable) is { } windowsLock)
            {
                // The lock's user name is resolved by SAM name, and the name is shown only when
                // that user is active and may read the item.
                var name = project.UserManager.GetUserBySamName(windowsLock.UserName, DataCacheUsage.Default) is { IsActive: true } lockUser && CanRead(project, lockUser, item)
                    ? lockUser.NameIntelli
                    : null;
                // LockTime is converted to UTC to match the UtcNow-based Since values of web
                // editors.
                return new JsonResult(new Presence(name, windowsLock.LockTime.ToUniversalTime(), true), JsonSettings);
            }

            // Only the first qualifying editor, in the order Touch returns them, is reported.
            foreach (var editor in editors)
            {
                if (project.UserManager.GetUserByID(editor.UserId) is { IsActive: true } editingUser && CanRead(project, editingUser, item))
                {
                    return new JsonResult(new Presence(editingUser.NameIntelli, editor.Since, false), JsonSettings);
                }
            }

            // 204 means there is no lock and no visible editor.
            return NoContent();
        }

        /// <summary>
        /// Any other item type is treated as unreadable, and each call builds a new tree
        /// controller.
        /// </summary>
        private static bool CanRead(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, DBObjectBase item) => item switch
        {
            TestCase testCase => new TestCaseTreeController(project, user).CanViewTestCase(testCase),
            TestUnit testUnit => new TestUnitTreeController(project, user).CanViewTestUnit(testUnit),
            TestPlan testPlan => new TestPlanTreeController(project, user).CanViewTestPlan(testPlan),
            TestRun testRun => new TestRunTreeController(project, user).CanViewTestRun(testRun),
            ReqFolder folder => new ReqFolderTreeController(project, user).CanViewFolder(folder),
            ReqDocument document => new ReqDocumentTreeController(project, user).CanViewDocument(document),
            ReqChapter chapter => new ReqChapterTreeController(project, user).CanViewChapter(chapter),
            _ => false
        };

        /// <summary>
        /// The TestRun edit check takes no run instance, so it does not depend on the specific run.
        /// </summary>
        private static bool CanWrite(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, DBObjectBase item) => item switch
        {
            TestCase testCase => new TestCaseUserActionsController(project, user).CanEditTestCase(testCase),
            TestUnit testUnit => new TestUnitUserActionsController(project, user).CanEditTestUnit(testUnit),
            TestPlan testPlan => new TestPlanUserActionsController(project, user).CanEditTestPlan(testPlan),
            TestRun => new TestRunUserActionsController(project, user).CanEditTestRun(),
            ReqFolder folder => new ReqFolderUserActionsController(project, user).CanEditReqFolder(folder),
            ReqDocument document => new ReqDocumentUserActionsController(project, user).CanEditReqDocument(document),
            ReqChapter chapter => new ReqChapterUserActionsController(project, user).CanEditReqChapter(chapter),
            _ => false
        };
    }
}
