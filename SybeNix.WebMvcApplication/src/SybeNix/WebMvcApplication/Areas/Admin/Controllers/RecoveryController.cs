/*
 * Manages the admin recovery email address and the anonymous forgot/reset password flow. Signed-in
 * actions that change the address first check the current password, then hand off to
 * AdminRecoveryStore and AdminRecoveryMail. The anonymous request and reset actions run through
 * LoginProtectionService attempts keyed by the client address. Every action answers 404 while the
 * demo budget option is enabled. Most results come back through the Notice redirect, with the
 * message carried in TempData.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Authorization;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebLoginProtection;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;
[Area("Admin"), Route("admin/recovery"), Authorize(Policy = "admin"), AutoValidateAntiforgeryToken, ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class RecoveryController : Controller
{AdminRecoveryMail mail; LoginProtectionService protection; DemoAiBudgetOptions demo;
 /// <summary>
 /// A new store instance is created per controller instance.
 /// </summary>
 readonly AdminRecoveryStore _store = new();
 public RecoveryController(AdminRecoveryMail mail,LoginProtectionService protection,DemoAiBudgetOptions demo){this.mail=mail;this.protection=protection;this.demo=demo;}
 /// <summary>
 /// Clients with no remote address all share the single key "unknown" for throttling.
 /// </summary>
 string Source=> Request.HttpContext.Connection.RemoteIpAddress?.ToString()??"unknown";
 /// <summary>
 /// Setting Result here short-circuits every action, including the anonymous ones.
 /// </summary>
 public override void OnActionExecuting(Microsoft.AspNetCore.Mvc.Filters.ActionExecutingContext context){if(demo.Enabled)context.Result=NotFound();base.OnActionExecuting(context);}
 [HttpGet("")] public IActionResult Index(){var state=_store.GetAddress(); ViewData["Confirmed"]=state.Confirmed; ViewData["Pending"]=state.Pending; ViewData["MailConfigured"]=mail.IsConfigured; return View("Index");}
 /// <summary>
 /// The address format is checked before the password. A null confirmation means the store refused
 /// to start one, which shows the wait notice. The false flag marks a confirmation mail rather than
 /// a reset mail.
 /// </summary>
 [HttpPost("address")] public IActionResult Address([FromForm] string recoveryEmail,[FromForm] string currentPassword){ if(!AdminRecoveryStore.IsValidAddress(recoveryEmail))return Notice(AdminRes.RecoveryInvalidAddress); if(!Reauthenticate(currentPassword))return Index(); var d=_store.BeginConfirmation(recoveryEmail,currentPassword); if(d is null)return Notice(AdminRes.RecoveryWait); return Notice(mail.TryQueue(d.Email,d.Code,false)?AdminRes.RecoveryQueued:AdminRes.RecoveryUnsent);}
 /// <summary>
 /// On a failed reauthentication the Index view is rendered directly, so the ViewData error shows
 /// instead of being lost in a redirect.
 /// </summary>
 [HttpPost("remove")] public IActionResult Remove([FromForm] string currentPassword){ if(!Reauthenticate(currentPassword))return Index(); return Notice(_store.RemoveAddress(currentPassword)?AdminRes.RecoveryRemoved:AdminRes.WrongPassword);}
 /// <summary>
 /// A missing code is treated as empty, which the store is left to reject.
 /// </summary>
 [HttpPost("confirm")] public IActionResult Confirm([FromForm] string code){ return Notice(_store.Confirm(code??string.Empty)?AdminRes.RecoveryConfirmed:AdminRes.RecoveryInvalidCode);}
 bool Reauthenticate(string? password){var error=AdminPasswordReauthentication.Check(HttpContext,password);ViewData["Error"]=error;return error is null;}
 /// <summary>
 /// The redirect keeps the admin page origin taken from the current request.
 /// </summary>
 IActionResult Notice(string message){TempData["RecoveryNotice"]=message;return RedirectToAction(nameof(Index),new{origin=AdminPageNavigation.Origin(Request)});}
 [AllowAnonymous,HttpGet("forgot")] public IActionResult Forgot()=>View();
 /// <summary>
 /// Each check short-circuits, so mail goes out only when throttling allows it, the address is
 /// valid, mail is configured and the store returns a delivery. The same redirect and flag follow
 /// every outcome.
 /// </summary>
 [AllowAnonymous,HttpPost("forgot")] public IActionResult Forgot([FromForm] string recoveryEmail){using var attempt=protection.Begin("admin-recovery-request",Source,Source);if(attempt.IsAllowed&&attempt.Complete(true)&&AdminRecoveryStore.IsValidAddress(recoveryEmail)&&mail.IsConfigured){var delivery=_store.BeginReset(recoveryEmail);if(delivery is not null)mail.TryQueue(delivery.Email,delivery.Code,true);}TempData["RecoveryRequested"]=true;return RedirectToAction(nameof(Reset));}
 [AllowAnonymous,HttpGet("reset")] public IActionResult Reset()=>View();
 /// <summary>
 /// Length is checked after trimming: "  abcdefgh  " trims to 8 characters and is refused, yet the
 /// untrimmed value is what gets stored. Throttling is only consulted once both local checks pass.
 /// A refused attempt and a bad code both show the same invalid-code error.
 /// </summary>
 [AllowAnonymous,HttpPost("reset")] public IActionResult Reset([FromForm] string code,[FromForm] string newPassword,[FromForm] string repeatPassword){if(newPassword is null||newPassword.Trim().Length<10)ViewData["Error"]=AdminRes.AdminPasswordTooShort;else if(newPassword!=repeatPassword)ViewData["Error"]=AdminRes.RecoveryMismatch;else {using var attempt=protection.Begin("admin-recovery-reset",Source,Source);if(attempt.IsAllowed&&attempt.Complete(true)&&_store.ResetPassword(code??string.Empty,newPassword,out var changedTo)){mail.TryQueuePasswordChanged(changedTo);TempData["AdminRecoveryComplete"]=true;return RedirectToAction("Login","Account",new{area="Admin"});}ViewData["Error"]=AdminRes.RecoveryInvalidCode;}return View();
 }
}
