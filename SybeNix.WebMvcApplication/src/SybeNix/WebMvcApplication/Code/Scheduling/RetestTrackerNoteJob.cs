/*
 * Delivers queued retest comments to external bug trackers as a scheduled job. Run first passes
 * the store to RetestTrackerNoteRecovery, then hands each note the store reports as due at the
 * clock's current time to Deliver. Deliver re-checks the project, results, links and tracker
 * endpoint recorded on the note, and signals any mismatch with UnauthorizedAccessException, which
 * Run turns into a Failed or Unconfirmed state. Before writing, Deliver reads the issue's comments
 * and looks for the note's marker, so a comment that already landed is recorded as Sent instead of
 * being posted twice. Other errors go through RetryRead, which backs off and changes the state
 * after three attempts.
 */
using System.Net;
using System.Runtime.ExceptionServices;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
namespace SybeNix.WebMvcApplication.Code.Scheduling;
/// <summary>
/// MaximumAttempts is the attempt count at which RetryRead stops keeping a note's current state.
/// </summary>
internal sealed class RetestTrackerNoteJob
{ private readonly AdminAppManager Manager;private readonly DemoAiBudgetOptions Demo;private readonly ScheduledJobStorageSettings Settings;private readonly RetestTrackerNoteStore Store;private readonly Microsoft.Extensions.Logging.ILogger<RetestTrackerNoteJob> Logger;private const int MaximumAttempts=3; public RetestTrackerNoteJob(AdminAppManager manager,DemoAiBudgetOptions demo,ScheduledJobStorageSettings settings,RetestTrackerNoteStore store,Microsoft.Extensions.Logging.ILogger<RetestTrackerNoteJob> logger){Manager=manager;Demo=demo;Settings=settings;Store=store;Logger=logger;}
/// <summary>
/// Token-driven cancellation is let through both catch filters. Any other exception, including an
/// OperationCanceledException raised while the token is not cancelled, is logged so the job
/// continues.
/// </summary>
internal void Run(CancellationToken cancellation){
  if(Demo.Enabled)return;
   // A recovery failure is only logged, so due notes are still processed in the same run.
   try { RetestTrackerNoteRecovery.Run(Manager,Store,Logger,cancellation); }
   catch(Exception exception) when(exception is not OperationCanceledException || !cancellation.IsCancellationRequested) { Logger.LogWarning("Retest comment recovery could not enumerate projects ({ErrorType}). {Stack}",exception.GetType().FullName,new System.Diagnostics.StackTrace(exception,false)); }
   // An UnauthorizedAccessException from Deliver keeps the attempt count. A note already in
   // Sending may have reached the tracker, so it becomes Unconfirmed. Any other note becomes
   // Failed.
   foreach(RetestTrackerNote note in Store.Due(Settings.Clock.GetUtcNow())){cancellation.ThrowIfCancellationRequested();try{Deliver(note,cancellation);}catch(UnauthorizedAccessException denied){Store.Finish(note,note.State,note.State=="Sending"?"Unconfirmed":"Failed",note.Attempts,Settings.Clock.GetUtcNow());Logger.LogWarning("Retest comment {DeliveryId} no longer has a matching enabled target. {Stack}",note.Id,new System.Diagnostics.StackTrace(denied,false));}catch(Exception exception) when(exception is not OperationCanceledException || !cancellation.IsCancellationRequested){RetryRead(note);Logger.LogWarning("Retest comment {DeliveryId} could not be checked ({ErrorType}). {Stack}",note.Id,exception.GetType().FullName,new System.Diagnostics.StackTrace(exception,false));}}
}
/// <summary>
/// The project must load, be the one whose GUID the note stores, and need no upgrade in either
/// direction. Otherwise the delivery target is treated as gone.
/// </summary>
private void Deliver(RetestTrackerNote note,CancellationToken cancellation){using var loaded=FullProjectLoader.GetForScheduledMaintenance(note.ProjectUnique,Manager); var project=loaded.Project;if(project is null||!project.IsLoaded||!Guid.TryParse(note.ProjectUnique,out Guid unique)||project.UniqueID!=unique||ProjectUpgradeConverter.ReadStatus(project) is {IsNewer:true} or {RequiresUpgrade:true}){throw new UnauthorizedAccessException();}
 var src=project.TestRunManager.GetPlannedTestCaseResultItemByID(note.SourceResultId);var target=project.TestRunManager.GetPlannedTestCaseResultItemByID(note.ResultId);if(src is null||target is null)throw new UnauthorizedAccessException();
 // Any credential prompt from the module throws, so an unattended run never waits for input.
 var module=new BugTrackerModule(project,()=>throw new UnauthorizedAccessException());
 // The source link must still belong to the source result and point at the recorded issue.
 var source=module.BugTrackerItemManager.GetBugTrackerItemByID(note.SourceLinkId);if(source?.ObjectID!=src.ID||source.ObjectType!=src.TableName||source.IssueID!=note.IssueId)throw new UnauthorizedAccessException();
 // The provider's tracker type, endpoint fingerprint, tracker project and enabled state must all
 // still equal what the note captured. A reconfigured tracker therefore never receives the
 // comment.
 var owner=new DefectLinkOwner("test-result",src,src,string.Empty,string.Empty,null,null);if(DefectLinkService.TryCreateProviderContext(owner,module,out var provider,out _)!=DefectLinkCode.Succeeded || provider is null || provider.ProjectProvider.BugtrackerType!=(BugTrackerType)note.TrackerType || RetestTrackerNoteDestination.Fingerprint(project,provider)!=note.EndpointKey || RetestTrackerNoteDestination.ProjectNumber(provider,source)!=note.TrackerProject || !RetestTrackerNoteDestination.IsEnabled(project,provider.ProjectProvider))throw new UnauthorizedAccessException();
 // A ResultLinkId of 0 means no link has been bound yet. It is created only if the retest run
 // still takes src as its reference result. Links are found or inherited under both the mutation
 // gate and the run lock, and the new link ID is stored on the note before the lock is released.
 var targetLink=module.BugTrackerItemManager.GetBugTrackerItemByID(note.ResultLinkId);if(note.ResultLinkId==0){var variant=target.PlannedTestCaseVariant;var run=variant?.PlannedTestCase?.TestRun;if(run is null||RetestAnalysisService.ReadReferenceResultID(run,variant.OriginTemplateVariantID)!=src.ID)throw new UnauthorizedAccessException();lock(TestResultItemService.MutationGate(project,run.ID)){using(project.LockManager.Lock(run)){var links=module.BugTrackerItemManager.GetBugTrackerItemsForObject(target).ToList();targetLink=RetestTrackerNoteCapture.FindOrInheritLink(project,module.BugTrackerItemManager,(BugTrackerType)note.TrackerType,target,links,source);Store.BindResultLink(note,targetLink.ID);}}}if(targetLink?.ObjectID!=target.ID||targetLink.ObjectType!=target.TableName||!RetestTrackerNoteDestination.SameIssue((BugTrackerType)note.TrackerType,targetLink,source))throw new UnauthorizedAccessException();
 // Checking for the marker first makes the write idempotent. A note still in Sending is never
 // rewritten. Its unconfirmed earlier write is re-read later through RetryRead. If BeginSend
 // returns false, nothing is posted. Jira content is HTML-encoded and its line breaks become <br>.
 // A failed AddNote is only logged, and the next due pass will look for the marker again.
 var advanced=provider.AdvancedSettings.ToDictionary(item=>item.Key,item=>item.Value??string.Empty,StringComparer.OrdinalIgnoreCase);Runtime.Code.BusinessLogic.BugTracker.Properties.AdvancedSettingsHelper.ReplaceAttributePlaceholders(advanced,src);BugTrackerModuleBase.GetBugTrackerApiInstance(module,src,advanced,module.Proxy,module.DoProxyProtect,out BugTrackerApi.Common.BugTrackerApi api,out _,out var remoteSettings);var apiSettings=remoteSettings.ToDictionary(item=>item.Key,item=>item.Value,StringComparer.OrdinalIgnoreCase);var existing=api.GetNotesForIssue(new NotesQueryInformation{ProjectID=note.TrackerProject,BugID=note.IssueId,AdvancedSettings=apiSettings}).Notes ??throw new InvalidOperationException("Tracker comments were not returned.");if(existing.Any(remote=>remote.NoteText?.Contains(note.Marker,StringComparison.Ordinal)==true)){Store.Finish(note,note.State,"Sent",note.Attempts,Settings.Clock.GetUtcNow());}else{if(note.State=="Sending"){RetryRead(note);}else{cancellation.ThrowIfCancellationRequested();DateTimeOffset sentAt=Settings.Clock.GetUtcNow();if(!Store.BeginSend(note,sentAt))return;try{string content=note.Body+"\n\n"+note.Marker;if(note.TrackerType==(int)BugTrackerType.Jira)content=WebUtility.HtmlEncode(content).ReplaceLineEndings("<br>");api.AddNote(new NoteAddInformation{ProjectID=note.TrackerProject,BugID=note.IssueId,AdvancedSettings=apiSettings,Note=content});Store.Finish(note,"Sending","Sent",0,sentAt);return;}catch(Exception exception){Logger.LogWarning("Retest comment {DeliveryId} write was not confirmed ({ErrorType}). {Stack}",note.Id,exception.GetType().FullName,new System.Diagnostics.StackTrace(exception,false));}}}
return;}
/// <summary>
/// Example: with Attempts at 2, attempts becomes 3, so a Sending note becomes Unconfirmed and any
/// other becomes Retrying, due again after three times RetryDelay. The cap of 12 limits the delay
/// to twelve times RetryDelay.
/// </summary>
private void RetryRead(RetestTrackerNote note){int attempts=Math.Min(note.Attempts+1,12);string result=attempts<MaximumAttempts?note.State:note.State=="Sending"?"Unconfirmed":"Retrying";Store.Finish(note,note.State,result,attempts,Settings.Clock.GetUtcNow().Add(Settings.RetryDelay*attempts));}
}
