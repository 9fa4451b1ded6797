/*
 * Coordinates guest tester invitations between an invitation store and a slot registry that holds
 * the invitation limit. Guest-facing calls first require an active slot for the invitation, then
 * hand the secret and current time to the store. Creation reserves a slot through a callback the
 * store invokes and activates it afterwards; revocation releases the slot only after the store has
 * revoked. All timestamps come from the injected TimeProvider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using LicensingManager = SybeNix.LicensingV05.LicensingManager;
namespace SybeNix.WebMvcApplication.Code.GuestTesting;
public sealed class GuestTesterInvitations
{
	private readonly SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.GuestTesterInvitationStore store = new();
	private readonly AppSettings settings;
	/// <summary>
	/// Per-project registry of reserved and active invitation slots; every guest entry point checks
	/// it before the store is called.
	/// </summary>
	private readonly GuestTesterInvitationSlots slots;
	/// <summary>
	/// UTC time drives expiry and stored timestamps; the local date is used only for the license
	/// limit.
	/// </summary>
	private readonly TimeProvider time;
	public GuestTesterInvitations(AppSettings settings) : this(settings, new GuestTesterInvitationSlots(), TimeProvider.System) { }
	internal GuestTesterInvitations(AppSettings settings, GuestTesterInvitationSlots slots, TimeProvider time) { this.settings = settings; this.slots = slots; this.time = time; }
	/// <summary>
	/// The result of ReadGuest is discarded; the call runs with the secret and current time ahead
	/// of decoding, so any exception it raises stops the upload before image work starts. Only the
	/// re-encoded bytes and detected media type reach the store.
	/// </summary>
	internal void AddScreenshot(Project project, Guid projectId, Guid invitationId, string secret, int variantId, int expectedRevision, byte[] bytes) { if (project.UniqueID != projectId || !slots.IsActive(projectId, invitationId)) throw new UnauthorizedAccessException("InvitationUnavailable"); store.ReadGuest(project, invitationId, secret, time.GetUtcNow().UtcDateTime); var image = GuestTesterImage.Decode(bytes); store.AddScreenshot(project, invitationId, secret, variantId, expectedRevision, image.Bytes, image.MediaType, time); }
	/// <summary>
	/// The route project id must match the loaded project and the slot must be active;
	/// expectedRevision is passed on to the store.
	/// </summary>
	internal void SaveResult(Project project, Guid projectId, Guid invitationId, string secret, int variantId, int resultId, string notes, int expectedRevision) { if (project.UniqueID != projectId || !slots.IsActive(projectId, invitationId)) throw new UnauthorizedAccessException("InvitationUnavailable"); store.SaveResult(project, invitationId, secret, variantId, resultId, notes, expectedRevision, time); }
	internal void SaveQuickResult(Project project, Guid projectId, Guid invitationId, string secret, int variantId, IReadOnlyList<GuestTesterQuickRowInput> rows, string notes, int expectedRevision) { if (project.UniqueID != projectId || !slots.IsActive(projectId, invitationId)) throw new UnauthorizedAccessException("InvitationUnavailable"); store.SaveQuickResult(project, invitationId, secret, variantId, rows, notes, expectedRevision, time); }
	/// <summary>
	/// Snapshot status is looked up only when a snapshot id is given; otherwise Snapshot stays
	/// null.
	/// </summary>
	internal GuestTesterManagement ReadManagement(Project project, User editor, int runId, Guid? snapshotId = null) => new(store.ReadManagement(project, editor, runId, time.GetUtcNow().UtcDateTime)){Snapshot=snapshotId is { } id?ReadSnapshotStatus(project,editor,runId,id):null};
	/// <summary>
	/// Only the slot is checked here; the secret and time are handed to the store.
	/// </summary>
	internal GuestTesterRun ReadRun(Project project, Guid projectId, Guid invitationId, string secret) { if (!slots.IsActive(projectId, invitationId)) throw new UnauthorizedAccessException("InvitationUnavailable"); return store.ReadRun(project,invitationId,secret,time.GetUtcNow().UtcDateTime); }
	internal GuestTesterInvitationDelivery CreateAndDeliver(Project project, User editor, int runId, Guid requestId, string name, string email, string greeting, int days, IReadOnlyList<int> caseIds, bool allUnassigned, ILogger logger, bool coordinated = false)
	{
		// Lifetime is 1 to 30 days from the current UTC time, e.g. 7 days from 10:00 UTC expires
		// at 10:00 UTC seven days later.
		if(days<1||days>30)throw new ReleaseReviewConflictException("InvitationInvalid");
		// The secret sits in the URL fragment, which browsers do not send to the server, and is
		// escaped so reserved characters survive. Mail status is NotRequested for an empty email,
		// otherwise Sent or Failed depending on TrySend.
		var created=Create(project,editor,runId,new GuestTesterInvitationRequest(requestId,name,email,greeting,time.GetUtcNow().UtcDateTime.AddDays(days),caseIds,allUnassigned,coordinated));var invitation=created.Invitation;var url=$"/guest-testing/{invitation.ProjectId:D}/{invitation.Id:D}#s={Uri.EscapeDataString(created.Secret)}";var mail=invitation.Email.Length>0&&StatusShareDelivery.TrySend(project,invitation.Email,url,logger,AcceptanceInvitationLocalization.Get("GuestTesterTitle"),AcceptanceInvitationLocalization.Get("GuestTesterMailBody"))?"Sent":invitation.Email.Length>0?"Failed":"NotRequested";return new(invitation,url,mail);
	}
	/// <summary>
	/// The limit is resolved on each creation from the stored license number and configuration. The
	/// store invokes the callback with the new ids and expiry to reserve a slot; activation must
	/// then succeed, or the call fails with InvitationUnavailable.
	/// </summary>
	private GuestTesterInvitationCreated Create(Project project, User editor, int runId, GuestTesterInvitationRequest request){var license=SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings.AdminDatabaseSettingsManager.GetValue("LicenseNumber");var parsed=LicensingManager.ExtractLicenseKey(license,false);var limit=GuestTesterInvitationLimit.Resolve(parsed,settings.GuestTesterInvitationLimit,time.GetLocalNow().Date);var created=store.Create(project,editor,runId,request,(projectId,invitationId,expires)=>slots.TryReserve(projectId,invitationId,expires,limit),time.GetUtcNow().UtcDateTime);var invitation=created.Invitation;if(!slots.Activate(invitation.ProjectId,invitation.Id))throw new ReleaseReviewConflictException("InvitationUnavailable");return created;}
	internal IReadOnlyList<GuestTesterInvitation> List(Project project, User editor, int runId) => store.List(project,editor,runId);
	/// <summary>
	/// The slot is released only after the store's revoke returns without throwing.
	/// </summary>
	internal GuestTesterInvitation Revoke(Project project, User editor, int runId, Guid invitationId){var invitation=store.Revoke(project,editor,runId,invitationId,time.GetUtcNow().UtcDateTime);slots.Revoke(invitation.ProjectId,invitation.Id);return invitation;}
	/// <summary>
	/// After the store accepts the secret, the invitation must also belong to the requested
	/// project.
	/// </summary>
	internal GuestTesterInvitation ReadGuest(Project project, Guid projectId, Guid invitationId, string secret) { if(!slots.IsActive(projectId,invitationId))throw new UnauthorizedAccessException("InvitationUnavailable"); var invitation=store.ReadGuest(project,invitationId,secret,time.GetUtcNow().UtcDateTime); if(invitation.ProjectId!=projectId)throw new UnauthorizedAccessException("InvitationUnavailable"); return invitation; }
	/// <summary>
	/// Read failures become ReleaseSnapshotForbidden, as do snapshots of another project or without
	/// this run among the target sources. If the first header for the same target context is a
	/// different snapshot, the status is Superseded; otherwise the query is captured again and
	/// fingerprints compared for Changed or Current, with Unknown and a logged warning when capture
	/// throws a comparison exception.
	/// </summary>
	private static GuestTesterSnapshotStatus ReadSnapshotStatus(Project project,User editor,int runId,Guid snapshotId){var service=new ReleaseReviewWebService();ReleaseReviewSnapshot snapshot;ReleaseReviewPayload payload;try {(snapshot,payload)=service.Read(project,editor,snapshotId);}catch(Exception e)when(e is Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException or ReleaseReviewConflictException){throw new UnauthorizedAccessException("ReleaseSnapshotForbidden",e);}if(snapshot.ProjectId!=project.UniqueID||!payload.Result.Target.Sources.Any(source=>source.TestRunId==runId))throw new UnauthorizedAccessException("ReleaseSnapshotForbidden");var header=new ReleaseAcceptanceStore().GetSnapshotHeaders(project,editor,targetContextId:snapshot.TargetContextId,pageSize:1).Items.FirstOrDefault();if(header!=null&&header.ProjectId==project.UniqueID&&header.Id!=snapshotId)return new(snapshotId,snapshot.CapturedUtc,"Superseded");bool? changed;try{changed=service.Capture(project,editor,payload.Query).Fingerprint!=snapshot.ContentFingerprint;}catch(Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException e){LogCentral.Current.Warn(e,"Guest tester release snapshot freshness could not be determined.");changed=null;}return new(snapshotId,snapshot.CapturedUtc,changed is true?"Changed":changed is false?"Current":"Unknown");}
}
/// <summary>
/// Result of CreateAndDeliver: the invitation, its relative guest URL carrying the secret, and the
/// mail status text.
/// </summary>
internal sealed record GuestTesterInvitationDelivery(GuestTesterInvitation Invitation, string RelativeUrl, string MailStatus);
