/*
 * Admin pages for listing, creating, editing and saving CI connection settings, backed by
 * CiIntegrationAdminService, along with the view model and the form model the editor binds to.
 * Index lists the connections visible to the current user, and Edit picks one from that same list
 * and copies it into a CiConnectionEdit. Save turns the free-text project list into distinct GUIDs
 * and sends the settings, the revision and an optional secret to the service. When the service or
 * GUID parsing rejects the input, the editor is shown again with a localized error and the secret
 * field blanked.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Code.CiIntegration;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;
[Area("Admin"), Route("admin/ci"), Authorize(Policy = "admin"), ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class CiConnectionsController : Controller
{
    CiIntegrationAdminService _service; ILogger<CiConnectionsController> _logger;
    public CiConnectionsController(CiIntegrationAdminService service, ILogger<CiConnectionsController> logger) { _service = service; _logger = logger; }
    [HttpGet("")] public async Task<IActionResult> Index(Guid? id = null)
    {
        // An id that cannot bind as a Guid leaves ModelState invalid, so the request gets 400
        // instead of the plain list.
        if(!ModelState.IsValid) return BadRequest();
        if(id is not null) return RedirectToAction(nameof(Edit), new { id });
        return View(new CiConnectionsViewModel { Connections = await _service.ListAsync(User) });
    }
    [HttpGet("new")] public async Task<IActionResult> Create() { await _service.EnsureAccessAsync(User); return View("Editor", new CiConnectionsViewModel()); }
    /// <summary>
    /// The lookup uses the user-scoped list rather than a direct fetch. SingleOrDefault throws if
    /// two entries share the id.
    /// </summary>
    [HttpGet("edit/{id:guid}")] public async Task<IActionResult> Edit(Guid id)
    { var found = (await _service.ListAsync(User)).SingleOrDefault(connection => connection.Settings.Id == id); return found is null ? NotFound() : View("Editor", new CiConnectionsViewModel { Edit = new(found) }); }
    [HttpPost("save"), ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(CiConnectionEdit edit)
    {
        // The entries may be split by newlines, commas, semicolons or spaces: "a, b\nb" gives {a,
        // b}. A malformed entry makes Guid.Parse throw FormatException, which the catch below
        // turns into the editor view with an "InvalidInput" error.
        try { if(!ModelState.IsValid || string.IsNullOrWhiteSpace(edit.ProjectIds)) throw new CiIntegrationException("InvalidInput"); var projects = edit.ProjectIds.Split(new[] { '\r', '\n', ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).Distinct().ToArray();
            // A blank Secret field is passed as null rather than "". Revision goes to the service
            // alongside the settings.
            await _service.SaveAsync(User, new(edit.Id,edit.Name,edit.BaseUrl,edit.JobPath,edit.ArtifactPath,edit.UserName,projects,edit.Enabled), edit.Revision, string.IsNullOrEmpty(edit.Secret)?null:edit.Secret);
            // A successful save redirects (post/redirect/get) and carries the notice through
            // TempData.
            TempData["AdminSavedNotice"] = CiIntegrationLocalization.Get("Saved"); return RedirectToAction(nameof(Index));
        } catch(Exception ex) when(ex is CiIntegrationException or FormatException)
        { _logger.LogWarning(ex,"CI connection validation rejected."); edit.Secret=""; ModelState.Remove(nameof(edit.Secret)); ModelState.Remove("edit.Secret"); return View("Editor", new CiConnectionsViewModel { Edit = edit, Error = CiIntegrationLocalization.Get(ex is CiIntegrationException c ? c.Code : "InvalidInput") }); }
    }
}
/// <summary>
/// Connections defaults to empty and Edit to a fresh form, so Create can pass a bare model.
/// </summary>
public sealed class CiConnectionsViewModel { public IReadOnlyList<CiConnectionView> Connections { get; init; } = Array.Empty<CiConnectionView>(); public CiConnectionEdit Edit { get; init; } = new(); public string? Error { get; init; } }
public sealed class CiConnectionEdit
{
 public CiConnectionEdit() {}
 /// <summary>
 /// ProjectIds is joined with newlines, which Save's split accepts, so an unchanged form
 /// round-trips.
 /// </summary>
 public CiConnectionEdit(CiConnectionView view){Id=view.Settings.Id;Revision=view.Revision;Name=view.Settings.Name;BaseUrl=view.Settings.BaseUrl;JobPath=view.Settings.JobPath;ArtifactPath=view.Settings.ArtifactPath;UserName=view.Settings.UserName;ProjectIds=string.Join(Environment.NewLine,view.Settings.ProjectIds);Enabled=view.Settings.Enabled;}
 /// <summary>
 /// A new form gets a fresh Id and Revision 0. Secret is never filled from a view.
 /// </summary>
 public Guid Id{get;set;}=Guid.NewGuid(); public long Revision{get;set;} public string Name{get;set;}=""; public string BaseUrl{get;set;}=""; public string JobPath{get;set;}=""; public string ArtifactPath{get;set;}=""; public string UserName{get;set;}=""; public string? Secret{get;set;} public string ProjectIds{get;set;}=""; public bool Enabled{get;set;}=true;
}
