/*
 * Manages guest acceptance invitations for a stored release review snapshot. A project manager
 * creates, lists or revokes invitations, and an invitee reads the frozen review or answers it
 * using the invitation id and a secret. Each call runs in one ReleaseReviewTransaction and takes
 * the source locks first. Manager checks and snapshot authorization happen inside that
 * transaction. Each invitation is one JSON row holding a summary, the hashed secret, the snapshot
 * hash and a prebuilt guest projection. Guest access is checked again against the creator's
 * current rights every time.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Mail;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
public sealed class ReleaseAcceptanceInvitationStore {
 /// <summary>
 /// Inputs are normalized before validation: the name is trimmed, the email is trimmed and
 /// lower-cased, and MailAddress must give back exactly that string. Expiry must be later than now
 /// and at most 30 days ahead. A repeated requestId with the same content hash reports
 /// InvitationAlreadyCreated; different content reports IdempotencyConflict. The separate COUNT is
 /// needed because Read never returns rows whose SnapshotID is null. Earlier live invitations for
 /// the same snapshot and email are marked superseded. Only the secret's hash is stored, so the
 /// returned value is the only copy of the secret.
 /// </summary>
 public ReleaseAcceptanceInvitationCreated Create(Project project,User user,Guid snapshotId,string recipientName,string recipientEmail,DateTime expiresUtc,Guid requestId,DateTime? utcNow=null){var now=Utc(utcNow??DateTime.UtcNow);expiresUtc=Utc(expiresUtc);recipientName=recipientName?.Trim()??"";recipientEmail=recipientEmail?.Trim().ToLowerInvariant()??"";if(requestId==Guid.Empty||recipientName.Length<1||recipientName.Length>200||recipientEmail.Length<1||recipientEmail.Length>254||!MailAddress.TryCreate(recipientEmail,out var address)||address.Address!=recipientEmail||expiresUtc<=now||expiresUtc>now.AddDays(30))throw new ReleaseReviewConflictException("InvitationInvalid");using var tx=new ReleaseReviewTransaction(project);ReleaseReviewSourceLocks.Acquire(tx);Manager(tx,project,user);var snapshot=AuthorizedSnapshot(tx,project,user,snapshotId);var requestHash=ReleaseAcceptanceStore.Hash(JsonConvert.SerializeObject(new{snapshotId,recipientName,recipientEmail,expiresUtc,user.ID}));var existing=Read(tx,"WHERE [CreateRequestID]=@Value",requestId.ToString("D")).SingleOrDefault();if(existing!=null)throw new ReleaseReviewConflictException(existing.CreateHash==requestHash?"InvitationAlreadyCreated":"IdempotencyConflict");var idempotency=Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [ReleaseAcceptanceInvitations] WHERE [CreateRequestID]=@R AND [SnapshotID] IS NULL",("@R",requestId.ToString("D"))));if(idempotency!=0)throw new ReleaseReviewConflictException("IdempotencyConflict");var projection=JsonConvert.SerializeObject(BuildProjection(snapshot));var secret=InvitationSecret.Create();foreach(var old in Read(tx,"WHERE [SnapshotID]=@Value",snapshotId.ToString("D")).Where(item=>item.Summary.RecipientEmail==recipientEmail&&!item.Summary.Superseded))Update(tx,old with{Summary=old.Summary with{Superseded=true}});var summary=new ReleaseAcceptanceInvitationSummary(Guid.NewGuid(),snapshotId,recipientName,recipientEmail,now,expiresUtc,null,false,user.ID,ReleaseAcceptanceStore.ReadActiveUserName(tx,user.ID));var stored=new Stored(summary,ReleaseAcceptanceStore.ReadProjectIdentity(tx,project),snapshot.PayloadHash,ReleaseAcceptanceStore.Hash(secret),requestId,requestHash,projection,ReleaseAcceptanceStore.Hash(projection));tx.Execute("INSERT INTO [ReleaseAcceptanceInvitations] ([ID],[SnapshotID],[CreateRequestID],[Invitation]) VALUES (@ID,@Snapshot,@Request,@Data)",("@ID",summary.Id.ToString("D")),("@Snapshot",snapshotId.ToString("D")),("@Request",requestId.ToString("D")),("@Data",JsonConvert.SerializeObject(stored)));tx.Commit();return new ReleaseAcceptanceInvitationCreated(summary,secret);}
 /// <summary>
 /// Rows for the snapshot that belong to another project identity are dropped. The rest are
 /// returned newest first by CreatedUtc.
 /// </summary>
 public IReadOnlyList<ReleaseAcceptanceInvitationSummary> List(Project project,User user,Guid snapshotId){using var tx=new ReleaseReviewTransaction(project);ReleaseReviewSourceLocks.Acquire(tx);Manager(tx,project,user);AuthorizedSnapshot(tx,project,user,snapshotId);var identity=ReleaseAcceptanceStore.ReadProjectIdentity(tx,project);return Read(tx,"WHERE [SnapshotID]=@Value",snapshotId.ToString("D")).Where(item=>item.ProjectId==identity).Select(item=>item.Summary).OrderByDescending(item=>item.CreatedUtc).ToArray();}
 /// <summary>
 /// An earlier RevokedUtc is kept, so revoking twice leaves the first revocation time in place.
 /// This method uses the system clock rather than an injectable time.
 /// </summary>
 public ReleaseAcceptanceInvitationSummary Revoke(Project project,User user,Guid id){using var tx=new ReleaseReviewTransaction(project);ReleaseReviewSourceLocks.Acquire(tx);Manager(tx,project,user);var stored=Find(tx,id);AuthorizedSnapshot(tx,project,user,stored.Summary.SnapshotId);if(stored.ProjectId!=ReleaseAcceptanceStore.ReadProjectIdentity(tx,project))throw Unavailable();var updated=stored with{Summary=stored.Summary with{RevokedUtc=stored.Summary.RevokedUtc??DateTime.UtcNow}};Update(tx,updated);tx.Commit();return updated.Summary;}
 /// <summary>
 /// Builds the same projection an invitee would see, but stores nothing and does not commit.
 /// </summary>
 public ReleaseAcceptanceGuestProjection Preview(Project project,User user,Guid snapshotId){using var tx=new ReleaseReviewTransaction(project);ReleaseReviewSourceLocks.Acquire(tx);Manager(tx,project,user);return BuildProjection(AuthorizedSnapshot(tx,project,user,snapshotId));}
 /// <summary>
 /// The actor check runs first, then the manager check against the current transaction.
 /// </summary>
 private static void Manager(ReleaseReviewTransaction tx,Project project,User user){ReleaseAcceptanceStore.EnsureActor(project,user);ReleaseAcceptanceStore.EnsureCurrentManager(tx,project,user);}
 /// <summary>
 /// A missing id throws the same InvitationUnavailable error as every other guest failure. More
 /// than one row with the id makes SingleOrDefault throw.
 /// </summary>
 private static Stored Find(ReleaseReviewTransaction tx,Guid id)=>Read(tx,"WHERE [ID]=@Value",id.ToString("D")).SingleOrDefault()??throw Unavailable();
 private static List<Stored> Read(ReleaseReviewTransaction tx,string clause,string value){using var c=tx.Command("SELECT [Invitation] FROM [ReleaseAcceptanceInvitations] "+clause+" AND [SnapshotID] IS NOT NULL",("@Value",value));using var r=c.ExecuteReader();var rows=new List<Stored>();while(r.Read())rows.Add(JsonConvert.DeserializeObject<Stored>(r.GetString(0))??throw Unavailable());return rows;}
 private static void Update(ReleaseReviewTransaction tx,Stored stored)=>tx.Execute("UPDATE [ReleaseAcceptanceInvitations] SET [Invitation]=@Data WHERE [ID]=@ID",("@Data",JsonConvert.SerializeObject(stored)),("@ID",stored.Summary.Id.ToString("D")));
 /// <summary>
 /// Local or Unspecified DateTime values are rejected rather than converted, so a DateTime.Now
 /// argument fails with InvitationInvalid.
 /// </summary>
 private static DateTime Utc(DateTime value)=>value.Kind==DateTimeKind.Utc?value:throw new ReleaseReviewConflictException("InvitationInvalid");
 private static UnauthorizedAccessException Unavailable()=>new("InvitationUnavailable");
 /// <summary>
 /// ReplyHash stays null until the first guest response. It holds the hash of the trimmed reply and
 /// is used for idempotent resubmission.
 /// </summary>
 private sealed record Stored(ReleaseAcceptanceInvitationSummary Summary,Guid ProjectId,string SnapshotHash,string TokenHash,Guid CreateRequestId,string CreateHash,string ProjectionJson,string ProjectionHash,string? ReplyHash=null);
 /// <summary>
 /// The secret's format is checked before any database work. A stored projection whose Version is
 /// not 1 is treated as unavailable.
 /// </summary>
 public ReleaseAcceptanceGuestReview ReadGuest(Project project,Guid id,string secret,DateTime? utcNow=null){InvitationSecret.Validate(secret);using var tx=new ReleaseReviewTransaction(project);var stored=Guest(tx,project,id,secret,Utc(utcNow??DateTime.UtcNow),out _);var projection=JsonConvert.DeserializeObject<ReleaseAcceptanceGuestProjection>(stored.ProjectionJson);if(projection==null||projection.Version!=1)throw Unavailable();return new ReleaseAcceptanceGuestReview(stored.Summary.RecipientName,stored.Summary.RecipientEmail,stored.Summary.ExpiresUtc,stored.Summary.Response,projection);}
 /// <summary>
 /// The length and blank checks run on the raw text; trimming happens afterwards.
 /// AcceptedWithConditions needs at least one open point. Only one reply is ever kept. Resending an
 /// identical trimmed request, including the same RequestId, returns the stored response. Any other
 /// reply after that raises IdempotencyConflict. The creator is notified only after commit, and not
 /// at all if the creator no longer resolves.
 /// </summary>
 public ReleaseAcceptanceInvitationResponse Respond(Project project,Guid id,string secret,ReleaseAcceptanceInvitationReply request,DateTime? utcNow=null){var now=Utc(utcNow??DateTime.UtcNow);if(request.RequestId==Guid.Empty||request.Outcome is not(ReleaseAcceptanceOutcome.AcceptedWithConditions or ReleaseAcceptanceOutcome.AcceptedWithKnownRisk or ReleaseAcceptanceOutcome.NotAccepted)||string.IsNullOrWhiteSpace(request.Comment)||request.Comment.Length>10000||request.OpenPoints==null||request.OpenPoints.Count>100||request.OpenPoints.Any(point=>string.IsNullOrWhiteSpace(point)||point.Length>2000)||(request.Outcome==ReleaseAcceptanceOutcome.AcceptedWithConditions&&request.OpenPoints.Count==0))throw new ReleaseReviewConflictException("DecisionInvalid");request=request with{Comment=request.Comment.Trim(),OpenPoints=request.OpenPoints.Select(point=>point.Trim()).ToArray()};InvitationSecret.Validate(secret);using var tx=new ReleaseReviewTransaction(project);var stored=Guest(tx,project,id,secret,now,out var snapshot);var hash=ReleaseAcceptanceStore.Hash(JsonConvert.SerializeObject(request));if(stored.Summary.Response is{} response){if(stored.ReplyHash!=hash)throw new ReleaseReviewConflictException("IdempotencyConflict");return response;}var response2=new ReleaseAcceptanceInvitationResponse(request.RequestId,request.Outcome,request.Comment,request.OpenPoints,now);Update(tx,stored with{Summary=stored.Summary with{Response=response2},ReplyHash=hash});var creatorId=stored.Summary.CreatedByUserId;tx.OnCommittedAfterClose(()=>{var creator=project.UserManager.GetUserByID(creatorId);if(creator!=null)SybeNix.Runtime.Code.BusinessLogic.Notifications.ProjectNotificationService.Publish(project,SybeNix.Runtime.Code.BusinessLogic.Notifications.NotificationKind.AcceptanceResponded,null,creator,SybeNix.Runtime.Code.BusinessLogic.Notifications.NotificationTargetKind.Release,0,snapshot.TargetContextId,null,snapshot.Id,true);});tx.Commit();return response2;}
 /// <summary>
 /// All failures throw the same Unavailable error. These include a wrong secret, another project,
 /// revocation, supersession, reaching ExpiresUtc exactly, and a projection whose hash no longer
 /// matches its JSON. The creator must still be a manager who can read both comparison sides. The
 /// snapshot payload must hash to the value captured at creation.
 /// </summary>
 private static Stored Guest(ReleaseReviewTransaction tx,Project project,Guid id,string secret,DateTime now,out ReleaseReviewSnapshot snapshot){ReleaseReviewSourceLocks.Acquire(tx);var stored=Find(tx,id);if(!InvitationSecret.Matches(stored.TokenHash,secret)||stored.ProjectId!=ReleaseAcceptanceStore.ReadProjectIdentity(tx,project)||stored.Summary.RevokedUtc!=null||stored.Summary.Superseded||stored.Summary.ExpiresUtc<=now||stored.ProjectionHash!=ReleaseAcceptanceStore.Hash(stored.ProjectionJson))throw Unavailable();var creator=project.UserManager.GetUserByID(stored.Summary.CreatedByUserId)??throw Unavailable();Manager(tx,project,creator);snapshot=AuthorizedSnapshot(tx,project,creator,stored.Summary.SnapshotId);if(snapshot.PayloadHash!=stored.SnapshotHash)throw Unavailable();return stored;}
 /// <summary>
 /// The snapshot must belong to this project's identity, and so must both comparison sides. The
 /// user must be allowed to read both sides, or the snapshot is withheld.
 /// </summary>
 private static ReleaseReviewSnapshot AuthorizedSnapshot(ReleaseReviewTransaction tx,Project project,User user,Guid id){var snapshot=new ReleaseAcceptanceStore().GetSnapshot(project,id)??throw Unavailable();if(snapshot.ProjectId!=ReleaseAcceptanceStore.ReadProjectIdentity(tx,project))throw Unavailable();var result=ReadComparison(snapshot);if(result.Base.ProjectId!=snapshot.ProjectId||result.Target.ProjectId!=snapshot.ProjectId||!ProjectReleaseComparisonService.CanReadSide(project,user,result.Base)||!ProjectReleaseComparisonService.CanReadSide(project,user,result.Target))throw Unavailable();return snapshot;}
 /// <summary>
 /// Only a version 1 result with Base, Target, Rows and Counts present is accepted. The base and
 /// target context ids must equal those recorded on the snapshot.
 /// </summary>
 private static ProjectReleaseComparisonResult ReadComparison(ReleaseReviewSnapshot snapshot){var payload=JsonConvert.DeserializeObject<SnapshotPayload>(snapshot.PayloadJson);var result=payload?.Result;if(result==null||result.Version!=1||result.Base==null||result.Target==null||result.Rows==null||result.Counts==null||result.Base.Context.Id!=snapshot.BaseContextId||result.Target.Context.Id!=snapshot.TargetContextId)throw Unavailable();return result;}
 private sealed record SnapshotPayload(ProjectReleaseComparisonResult Result);
 /// <summary>
 /// Enums become strings and gap objects are reduced to distinct codes. For example, a base gap "A"
 /// and target gaps "A" and "B" give ["A","B"] for the row. A row missing on one side leaves that
 /// side's fields null.
 /// </summary>
 private static ReleaseAcceptanceGuestProjection BuildProjection(ReleaseReviewSnapshot snapshot){var result=ReadComparison(snapshot);ReleaseAcceptanceGuestSide Side(ProjectReleaseComparisonSide side)=>new(side.ScopeKnown,side.AllRunsCompleted,side.Sources.Select(source=>new ReleaseAcceptanceGuestSource(source.TestPlanTitle,source.TestRunTitle,source.EnvironmentTitle,source.ScopeSource.ToString(),source.RunCompleted)).ToArray(),side.Gaps.Select(gap=>gap.Code).Distinct().ToArray());return new ReleaseAcceptanceGuestProjection(1,snapshot.Name,result.Base.Context.Title,result.Target.Context.Title,snapshot.CapturedUtc,result.Counts,Side(result.Base),Side(result.Target),result.Rows.Select(row=>new ReleaseAcceptanceGuestRow(row.Base?.Title,row.Base?.VariantTitle,Environment(result.Base,row.Base),row.Base?.Execution.ResultTitle,row.Base?.Execution.State.ToString(),row.Target?.Title,row.Target?.VariantTitle,Environment(result.Target,row.Target),row.Target?.Execution.ResultTitle,row.Target?.Execution.State.ToString(),row.OutcomeChange.ToString(),row.ContentChange.ToString(),row.RequirementsChanged,row.PrerequisitesChanged,row.ExplanationCodes.ToArray(),(row.Base?.Gaps??Array.Empty<ProjectReleaseComparisonGap>()).Concat(row.Target?.Gaps??Array.Empty<ProjectReleaseComparisonGap>()).Select(gap=>gap.Code).Distinct().ToArray())).ToArray());}
 /// <summary>
 /// Finds the environment title through the side's source that has the same test run and
 /// environment id. It returns null when the entry is null or no source matches.
 /// </summary>
 private static string? Environment(ProjectReleaseComparisonSide side,ProjectReleaseComparisonEntry entry)=>entry==null?null:side.Sources.FirstOrDefault(source=>source.TestRunId==entry.TestRunId&&source.EnvironmentId==entry.Identity.EnvironmentId)?.EnvironmentTitle;
}
