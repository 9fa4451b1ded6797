/*
 * Serves a project's AI access page and stores what is posted back from it. The GET action shows
 * the project's scope settings and the stored effect for each user, group and role row. It also
 * shows the viewing user's own Discover decision and whether the project chat is ready. The POST
 * action rebuilds the whole rule list from the submitted rows and hands it to the store together
 * with new scope settings, then writes an audit event. Both actions first call
 * GetManagementContext and return its error result unchanged if there is one. Rows and rules are
 * matched by subject kind plus a reference string, compared case-insensitively.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiAccess;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.Administration;
using SybeNix.WebMvcApplication.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Verwaltet projektspezifische KI-Berechtigungen für Benutzer, Gruppen und Rollen.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/ai-access")]
public sealed class ProjectAiAccessController(
    IHttpContextAccessor httpContextAccessor,
    RuntimeWebMain.Services.IAppEnvironment environment,
    RuntimeWebMain.Services.IAppSettings settings,
    Areas.Project.Code.Services.IProjectAppRepositories repositories,
    IAuthorizationService authorizationService,
    ILogger<ProjectAiAccessController> logger,
    IToastNotification toastNotification,
    IViewRenderService viewRenderer,
    IWebHostEnvironment webHostEnvironment,
    RuntimeWebMain.Services.IMemoryCaching memoryCaching,
    SybeNix.WebMvcApplication.Code.Http.AnonymousId.IAnonymousIdFeature anonymousIdFeature,
    IAiAccessStore accessStore,
    AiAccessEvaluator accessEvaluator,
    IAiAuditStore auditStore,
    ProjectAiChatAvailabilityService chatAvailabilityService,
    ServerAdministrationStatusService serverAdministrationStatusService) : ProjectMvcBaseController(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
{
    /// <summary>
    /// Speicher für KI-Berechtigungseinstellungen und -regeln.
    /// </summary>
    private readonly IAiAccessStore _accessStore = accessStore;

    /// <summary>
    /// Wertet die KI-Berechtigungen eines Benutzers aus.
    /// </summary>
    private readonly AiAccessEvaluator _accessEvaluator = accessEvaluator;

    /// <summary>
    /// Speicher für KI-Auditereignisse.
    /// </summary>
    private readonly IAiAuditStore _auditStore = auditStore;

    /// <summary>
    /// Prüft die Verfügbarkeit des Projekt-KI-Chats.
    /// </summary>
    private readonly ProjectAiChatAvailabilityService _chatAvailabilityService = chatAvailabilityService;

    /// <summary>
    /// Ermittelt den Administrationsstatus des Servers.
    /// </summary>
    private readonly ServerAdministrationStatusService _serverAdministrationStatusService = serverAdministrationStatusService;

    /// <summary>
    /// Rendert die projektspezifische Berechtigungsseite.
    /// </summary>
    /// <param name="cancellationToken">Abbruchtoken der aktuellen Anfrage.</param>
    /// <returns>HTML-Antwort mit den Berechtigungsparametern.</returns>
    [HttpGet]
    public async Task<IActionResult> Index(CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project project, User user, IActionResult? error) = GetManagementContext();
        // Error is only set when project, user or edit right is missing, and then the tuple's
        // other members may be null, so nothing below may run.
        if (error is not null)
        {
            return error;
        }

        // A project with no stored scope still renders, using ProjectDefault settings for its id.
        AiAccessScopeSettings settings = await _accessStore.GetScopeAsync(
            AiAccessScopeKind.Project,
            project.UniqueIDAsString,
            cancellationToken) ?? AiAccessScopeSettings.ProjectDefault(project.UniqueIDAsString);

        // Loaded once and shared by CreateUsers, CreateGroups and CreateRoles, which each look up
        // their rows' effects in this list.
        IReadOnlyList<AiAccessRule> rules = await _accessStore.ListRulesAsync(
            AiAccessScopeKind.Project,
            project.UniqueIDAsString,
            cancellationToken);
        // Evaluated only for the viewing user and the Discover action, not per row; the result is
        // shown on the page and gates both chat checks below.
        AiAccessDecision currentUserDecision = await _accessEvaluator.EvaluateAsync(
            project,
            user,
            AiAccessAction.Discover,
            cancellationToken: cancellationToken);

        // The health report is only fetched when the viewer is allowed; otherwise the model gets
        // null.
        AiConfigurationHealthReport? chatHealth = currentUserDecision.IsAllowed
            ? await _chatAvailabilityService.GetConfigurationHealthAsync(project.UniqueIDAsString, cancellationToken)
            : null;

        // Its CanManage flag only decides whether the page offers the AI system check.
        ServerAdministrationStatus serverAdministrationStatus = await _serverAdministrationStatusService.GetAsync(HttpContext, cancellationToken);

        // Because of the short-circuit && below, IsAvailableAsync is never awaited for a viewer
        // whose Discover decision is a denial, and readiness is then false.
        ProjectAiAccessIndexViewModel model = new()
        {
            ProjectName = project.Name ?? string.Empty,
            IsEnabled = settings.IsEnabled,
            DefaultEffect = settings.DefaultEffect,
            CurrentUserDecision = currentUserDecision,
            IsProjectChatReady = currentUserDecision.IsAllowed
                && await _chatAvailabilityService.IsAvailableAsync(HttpContext, project, user, AiAccessAction.Discover, false, cancellationToken),
            ChatConfigurationHealth = chatHealth,
            CanOpenAiSystemCheck = serverAdministrationStatus.CanManage,
            Users = CreateUsers(project, rules),
            Groups = CreateGroups(project, rules),
            Roles = CreateRoles(rules)
        };

        return View("~/Areas/Project/Views/ProjectAiAccess/Index.cshtml", model);
    }

    /// <summary>
    /// Ersetzt die explizit erfassten Berechtigungen des Projekts.
    /// </summary>
    /// <param name="model">Vollständig erfasste Berechtigungsliste.</param>
    /// <param name="cancellationToken">Abbruchtoken der aktuellen Anfrage.</param>
    /// <returns>Redirect auf die Berechtigungsseite.</returns>
    [HttpPost("save")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(ProjectAiAccessSaveModel model, CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project project, User user, IActionResult? error) = GetManagementContext();
        if (error is not null)
        {
            return error;
        }

        // Model binding can produce enum values outside the named members, for example a raw
        // number; anything other than Inherit, Allow or Deny is rejected with 400 before anything
        // is written.
        if (model.DefaultEffect is not (AiAccessEffect.Inherit or AiAccessEffect.Allow or AiAccessEffect.Deny))
        {
            return BadRequest();
        }

        // One timestamp is shared by the scope settings and every rule, so a save is stamped
        // consistently.
        DateTime now = DateTime.UtcNow;
        // Valid references are rebuilt from the project's current members, so rows for users or
        // groups that no longer exist are silently dropped by AddRules.
        var validUsers = project.UserManager.GetAllUsers().Cast<User>()
            .Select(x => AiAccessSubjectReferences.ForProjectObject(x.UniqueID, x.ID))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        var validGroups = project.UserManager.GetAllUserGroups().Cast<UserGroup>()
            .Select(x => AiAccessSubjectReferences.ForProjectObject(x.UniqueID, x.ID))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Role references are enum names without None, the same set CreateRoles displays.
        var validRoles = Enum.GetValues<UserRole>()
            .Where(x => x != UserRole.None)
            .Select(x => x.ToString())
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Rules are collected users first, then groups, then roles.
        List<AiAccessRule> rules = [];
        AddRules(rules, model.Users, AiAccessSubjectKind.User, validUsers);
        AddRules(rules, model.Groups, AiAccessSubjectKind.Group, validGroups);
        AddRules(rules, model.Roles, AiAccessSubjectKind.Role, validRoles);

        // AddRules leaves the scope reference empty and the timestamps at default; these record
        // copies fill in the project id and the shared time.
        rules = [.. rules.Select(rule => rule with
        {
            ScopeReference = project.UniqueIDAsString,
            CreatedUtc = now,
            ModifiedUtc = now
        })];

        // The full list is passed, so a row left at Inherit is represented only by having no rule
        // in it.
        await _accessStore.ReplaceProjectPolicyAsync(
            new AiAccessScopeSettings(AiAccessScopeKind.Project, project.UniqueIDAsString, model.IsEnabled, model.DefaultEffect, now),
            rules,
            cancellationToken);

        // Written only after the store call completes; it records the enabled flag, default effect
        // and rule count, not the individual rules.
        await _auditStore.WriteAsync(new AiAuditEvent
        {
            EventKind = "ai-access-project-policy-updated",
            UserReference = user.ID.ToString(CultureInfo.InvariantCulture),
            ProjectReference = project.UniqueIDAsString,
            Metadata = new Dictionary<string, string>
            {
                ["enabled"] = model.IsEnabled.ToString(),
                ["defaultEffect"] = model.DefaultEffect.ToString(),
                ["ruleCount"] = rules.Count.ToString(CultureInfo.InvariantCulture)
            }
        }, cancellationToken);

        // The success toast is shown on the page reached by the redirect back to Index.
        ToastNotification.Erfolg("KI-Berechtigungen wurden gespeichert.");
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// Ermittelt das aktuelle Projekt und die aktuelle angemeldete Benutzerkennung.
    /// </summary>
    /// <returns>Projekt, Benutzer und optionale HTTP-Antwort.</returns>
    private (Runtime.Code.BusinessLogic.Projects.Project Project, User User, IActionResult? Error) GetManagementContext()
    {
        // Checks run in order: project, then user, then edit right; the first failure decides the
        // error result.
        Runtime.Code.BusinessLogic.Projects.Project? project = ProjectExtensions.GetCurrentProject(this);
        if (project is null)
        {
            // null! fills the tuple only alongside an error, so callers must test Error before
            // touching Project or User.
            return (null!, null!, ProjectNotFound());
        }

        // The user is resolved through the current project's own user manager, so an id unknown to
        // this project yields UserNotFound.
        User? user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
        if (user is null)
        {
            return (project, null!, UserNotFound());
        }

        // Managing AI access requires the same right as editing the project's user management.
        if (!new Runtime.Code.BusinessLogic.Projects.ProjectUserActionsController(project, user).CanEditUserManagement())
        {
            return (project, user, HttpForbiddenResult());
        }

        return (project, user, null);
    }

    /// <summary>
    /// Erstellt die angezeigten Benutzerzeilen.
    /// </summary>
    /// <param name="project">Projektkontext.</param>
    /// <param name="rules">Vorhandene Regeln.</param>
    /// <returns>Sortierte Benutzerzeilen.</returns>
    private static IReadOnlyList<ProjectAiAccessSubjectViewModel> CreateUsers(Runtime.Code.BusinessLogic.Projects.Project project, IReadOnlyCollection<AiAccessRule> rules)
    {
        // Users are sorted by NameIntelli; the detail column shows the login name, or a fixed
        // placeholder text when it is blank or whitespace.
        return [.. project.UserManager.GetAllUsers().Cast<User>()
            .OrderBy(x => x.NameIntelli)
            .Select(user => CreateSubject(AiAccessSubjectKind.User, AiAccessSubjectReferences.ForProjectObject(user.UniqueID, user.ID), user.NameIntelli, string.IsNullOrWhiteSpace(user.SamName) ? "Ohne Anmeldenamen" : user.SamName, user.IsActive, rules))];
    }

    /// <summary>
    /// Erstellt die angezeigten Gruppenzeilen.
    /// </summary>
    /// <param name="project">Projektkontext.</param>
    /// <param name="rules">Vorhandene Regeln.</param>
    /// <returns>Sortierte Gruppenzeilen.</returns>
    private static IReadOnlyList<ProjectAiAccessSubjectViewModel> CreateGroups(Runtime.Code.BusinessLogic.Projects.Project project, IReadOnlyCollection<AiAccessRule> rules)
    {
        // Groups are sorted by name; the detail is a localized label followed by the group's role
        // name.
        return [.. project.UserManager.GetAllUserGroups().Cast<UserGroup>()
            .OrderBy(x => x.Name)
            .Select(group => CreateSubject(AiAccessSubjectKind.Group, AiAccessSubjectReferences.ForProjectObject(group.UniqueID, group.ID), group.Name, WebUiRes.UiRole_531BD6B9 + ": " + group.RoleName, group.IsActive, rules))];
    }

    /// <summary>
    /// Erstellt die angezeigten Rollenzeilen.
    /// </summary>
    /// <param name="rules">Vorhandene Regeln.</param>
    /// <returns>Rollenzeilen in Enumerationsreihenfolge.</returns>
    private static IReadOnlyList<ProjectAiAccessSubjectViewModel> CreateRoles(IReadOnlyCollection<AiAccessRule> rules)
    {
        // Roles come in enum declaration order, always count as active and share one localized
        // hint as their detail.
        return [.. Enum.GetValues<UserRole>()
            .Where(x => x != UserRole.None)
            .Select(role => CreateSubject(AiAccessSubjectKind.Role, role.ToString(), Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.GetEnumDescription(role, true), WebUiRes.UiAiAccessRuleAppliesToAllActiveGroupsWithRole_Manual, true, rules))];
    }

    /// <summary>
    /// Erstellt eine einzelne Zeile der Berechtigungstabelle.
    /// </summary>
    /// <param name="kind">Art des Subjekts.</param>
    /// <param name="reference">Fremdschlüssel im Projektadapter.</param>
    /// <param name="displayName">Anzeigename.</param>
    /// <param name="detail">Zusatzangabe.</param>
    /// <param name="isActive">Aktivzustand des Subjekts.</param>
    /// <param name="rules">Vorhandene Regeln.</param>
    /// <returns>Anzeigemodell.</returns>
    private static ProjectAiAccessSubjectViewModel CreateSubject(
        AiAccessSubjectKind kind,
        string reference,
        string displayName,
        string detail,
        bool isActive,
        IReadOnlyCollection<AiAccessRule> rules)
    {
        // The row's effect is taken from the first rule with the same kind and a
        // case-insensitively equal reference; with no match it shows Inherit, so for duplicate
        // rules only the first counts.
        return new ProjectAiAccessSubjectViewModel
        {
            SubjectKind = kind,
            SubjectReference = reference,
            DisplayName = displayName,
            Detail = detail,
            IsActive = isActive,
            Effect = rules.FirstOrDefault(rule => rule.SubjectKind == kind
                && string.Equals(rule.SubjectReference, reference, StringComparison.OrdinalIgnoreCase))?.Effect ?? AiAccessEffect.Inherit
        };
    }

    /// <summary>
    /// Ergänzt serverseitig validierte explizite Regeln.
    /// </summary>
    /// <param name="target">Zielliste.</param>
    /// <param name="submitted">Übermittelte Zeilen.</param>
    /// <param name="expectedKind">Erwartete Subjektart.</param>
    /// <param name="validReferences">Aktuell im Projektadapter bekannte Fremdschlüssel.</param>
    private static void AddRules(ICollection<AiAccessRule> target, IEnumerable<ProjectAiAccessSubjectViewModel>? submitted, AiAccessSubjectKind expectedKind, IEnumerable<string> validReferences)
    {
        // Lookups are made against a fresh case-insensitive set, whatever comparer the passed
        // collection uses.
        var references = validReferences.ToHashSet(StringComparer.OrdinalIgnoreCase);

        // A null row list, such as a form posted without any rows of this kind, adds nothing.
        foreach (ProjectAiAccessSubjectViewModel item in submitted ?? [])
        {
            // Rows of another kind, with a reference not in the valid set, or left at Inherit are
            // skipped without error, for example a group row posted inside the user list.
            if (item.SubjectKind != expectedKind || !references.Contains(item.SubjectReference) || item.Effect == AiAccessEffect.Inherit)
            {
                continue;
            }

            // Any remaining effect that is neither Allow nor Deny throws; since this runs before
            // the store call in Save, nothing from that request is saved.
            if (item.Effect is not AiAccessEffect.Allow and not AiAccessEffect.Deny)
            {
                throw new ArgumentException(WebUiRes.UiInvalidAiAccessRule_Manual);
            }

            // Each save creates rules with new ids, and a reference submitted twice yields two
            // rules; scope reference and timestamps stay empty or default here until Save fills
            // them.
            target.Add(new AiAccessRule(Guid.NewGuid(), AiAccessScopeKind.Project, string.Empty, expectedKind, item.SubjectReference, item.Effect, default, default));
        }
    }
}
