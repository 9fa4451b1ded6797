/*
 * Applies a prepared standards import from a source project snapshot to a target project inside
 * one target transaction. The result is stored as a receipt keyed by the operation id, so a
 * repeated identical request gets the stored result back instead of writing again. ApplyPrepared
 * wraps the core so that VistaDB error 455 surfaces as a DatabaseTransactionConflict error.
 * Receipts read back later are filtered through the caller's current read rights.
 * ValidateDefinitions collects blockers by checking the source's variant definitions against those
 * in the target.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
public static partial class ProjectStandardImportService {
    static ProjectStandardImportReceipt ApplyPreparedCore(Project source, Project target, User targetUser, ProjectStandardImportRequest request, string expectedFingerprint, PortableSource snapshot) {
        using var tx = OpenTargetTransaction(target,request.OperationId,true);
        RequireActor(target,targetUser,tx);
        // Replay is checked before Prepare, so a repeated operation returns the stored receipt
        // without re-evaluating or rewriting anything.
        if(ReadReceipt(target,targetUser,tx,request,source.UniqueID) is{} replay) return replay;
        var p=Prepare(target,targetUser,tx,snapshot,request);
        // Permission blockers on any container or item abort the whole apply before the first
        // write, so no partial import happens.
        if(p.Containers.Any(c=>c.Preview.Blockers.Contains("Forbidden"))||p.Items.Any(item=>item.Preview.Blockers.Any(b=>b=="Forbidden"||b=="DefinitionCreationForbidden"||b=="AttributeDefinitionCreationForbidden"))) throw Error("Forbidden");
        // The caller's fingerprint must equal the one just recomputed from the current target
        // state. An empty or stale value fails with TargetChanged.
        if(string.IsNullOrEmpty(expectedFingerprint)||p.Preview.Fingerprint!=expectedFingerprint) throw Error("TargetChanged");
        if(!p.Preview.CanApply) throw Error("NotPortable");
        var containers=WriteContainers(target,targetUser,tx,p);
        var results=new List<ProjectStandardImportTarget>();
        foreach(var prepared in p.Items){
            if(prepared.Skip){results.Add(new(prepared.Source.Item.ObjectID,null,null,null,"skipped"));continue;}
            // A locally edited target is left untouched unless the selection allows replacing it,
            // but its id, head and title are still reported.
            if(prepared.Preview.Status is "local-changed" or "both-changed"&&!prepared.Selection.ReplaceLocalChanges){
                results.Add(new(prepared.Source.Item.ObjectID,prepared.Target!.ID,prepared.Target.UniqueID,prepared.Head,"skipped"){Title=prepared.Target.Title});continue;
            }
            var tc=prepared.Target??target.TestCaseManager.CreateNewTestCase();var created=prepared.Target==null;
            // A new case goes into the unit mapped from its source container, or into the prepared
            // default unit when it has no container id.
            if(created)tc.TestUnit=prepared.ContainerSourceId is int sourceId?containers[sourceId]:p.Unit;
            Dictionary<Guid,Guid> variants=prepared.Lineage?.Variants??[];string targetHead=prepared.Head;
            // Existing unchanged cases skip the write and keep their prepared head and lineage
            // variants. Only created or changed cases open a versioned change.
            if(prepared.Preview.Status!="unchanged"||created){
                using var scope=TestCaseVersionService.BeginChange(tc,targetUser,created?null:prepared.Head,request.OperationId.ToString("D"));
                variants=WriteContent(target,targetUser,tx,tc,prepared.Source,request with{NamePrefix=prepared.NamePrefix,NameSuffix=prepared.NameSuffix},variants);
                // Complete must run before Revision is read. A missing revision throws
                // StateInvalid, so the lineage never records a head that does not exist.
                scope.Complete();targetHead=scope.Revision?.ID??throw Error("StateInvalid");
            }
            // The local hash is taken after the write, and the target area falls back to the
            // prepared unit for cases with no earlier lineage.
            var lineage=new Lineage(1,target.UniqueID,snapshot.ProjectId,prepared.Source.UniqueId,prepared.Lineage?.TargetArea??p.Unit.UniqueID,tc.ID,tc.UniqueID,snapshot.BaselineId,prepared.SourceHash,LocalSemanticHash(tc),targetHead,variants){SourceTestCaseId=prepared.Source.Item.ObjectID,NamePrefix=prepared.NamePrefix,NameSuffix=prepared.NameSuffix};
            WriteSetting(target,tx,prepared.Key,lineage);WriteOrigin(target,tx,tc,prepared.Key);
            // Content counts are filled only when content was written. Unchanged cases report null
            // content.
            results.Add(new(prepared.Source.Item.ObjectID,tc.ID,tc.UniqueID,targetHead,created?"created":prepared.Preview.Status=="unchanged"?"unchanged":"updated"){Title=tc.Title,Content=created||prepared.Preview.Status!="unchanged"?new(prepared.Source.Content.TestCase.Variants.Length,prepared.Source.Item.Assets.Length,prepared.Source.Content.TestCase.Requirements.Length,prepared.Source.Content.TestCase.Dependencies.Length):null});
        }
        // Container status is skipped, created when there was no existing target, or otherwise
        // unchanged. Skipped containers get null title and ids.
        var receipt=new ProjectStandardImportReceipt(request.OperationId,request.SourceBaselineId,"applied",results.ToArray()){AppliedUtc=DateTime.UtcNow,AppliedByName=targetUser.NameIntelli,Containers=[.. p.Containers.Select(c=>new ProjectStandardImportContainerTarget(c.Source.Item.ObjectID,containers.GetValueOrDefault(c.Source.Item.ObjectID)?.ID,containers.GetValueOrDefault(c.Source.Item.ObjectID)?.UniqueID,c.Skip?"skipped":c.Target==null?"created":"unchanged"){Title=c.Skip?null:c.Preview.Title})]};
        // The receipt is written in the same transaction as the imported content and committed
        // with it. A later replay therefore sees either both or neither.
        WriteSetting(target,tx,ReceiptKey(request.OperationId),new ReceiptRecord(1,target.UniqueID,targetUser.UniqueID,CommandHash(source.UniqueID,target,targetUser,request),receipt));tx.Commit();return receipt;
    }

    static ReceiptRecord? Receipt(Project target,ReleaseReviewTransaction tx,Guid operation)=>ReadSetting<ReceiptRecord>(target,tx,ReceiptKey(operation));
    static ProjectStandardImportReceipt? ReadReceipt(Project target,User user,ReleaseReviewTransaction tx,ProjectStandardImportRequest request,Guid sourceProjectId){
        var saved=Receipt(target,tx,request.OperationId);if(saved==null)return null;
        // A reused operation id with a different version, target, actor or request hash fails with
        // RequestConflict rather than replaying.
        if(saved.Version!=1||saved.TargetProject!=target.UniqueID||saved.Actor!=user.UniqueID||saved.CommandHash!=CommandHash(sourceProjectId,target,user,request))throw Error("RequestConflict");
        return FilterReceipt(target,user,tx,saved.Receipt) with{Status="idempotent-replay"};
    }
    static ProjectStandardImportReceipt FilterReceipt(Project target,User user,ReleaseReviewTransaction tx,ProjectStandardImportReceipt receipt){
        var items=receipt.Items.Select(item=>{
            // Skipped entries without a target case carry no title to refresh.
            if(item.Status=="skipped"&&item.TestCaseId==null)return item with{Title=null};
            var test=item.TestCaseId is int id?ReadCase(target,tx,id):null;
            // The case must still exist under the same id and UniqueID and be readable by this
            // user. Otherwise the entry becomes target-unavailable with its ids cleared.
            return test!=null&&test.UniqueID==item.TestCaseUniqueId&&CanRead(target,user,tx,test)?item with{Title=test.Title}:new ProjectStandardImportTarget(item.SourceTestCaseId,null,null,null,"target-unavailable");
        }).ToArray();
        var containers=receipt.Containers.Select(item=>{
            if(item.Status=="skipped"&&item.TestUnitId==null)return item with{Title=null};
            var unit=item.TestUnitId is int id?ReadUnit(target,id):null;
            return unit!=null&&unit.UniqueID==item.TestUnitUniqueId&&CanRead(target,user,tx,unit)?item with{Title=unit.Title}:new ProjectStandardImportContainerTarget(item.SourceTestUnitId,null,null,"target-unavailable");
        }).ToArray();return receipt with{Items=items,Containers=containers};
    }
    /// <summary>
    /// The whole request object is part of the hash, so any field change yields a different command
    /// hash.
    /// </summary>
    static string CommandHash(Guid sourceId,Project target,User user,ProjectStandardImportRequest request)
        =>Hash(new{sourceId,targetId=target.UniqueID,user=user.UniqueID,request});
    public static ProjectStandardImportReplay? GetReplay(Project target,User targetUser,Guid sourceProjectId,ProjectStandardImportRequest request){
        // The request is normalized before the lookup, so the hash compared here is built the same
        // way as at apply time.
        request=Normalize(sourceProjectId,target,request);using var tx=OpenTargetTransaction(target,request.OperationId,false);RequireActor(target,targetUser,tx);
        if(ReadReceipt(target,targetUser,tx,request,sourceProjectId) is not {} receipt) return null;
        // Rebuilds a preview from the stored receipt with empty blocker lists. Its fingerprint
        // hashes the operation id together with the command hash.
        return new(new(Hash(new{request.OperationId,hash=CommandHash(sourceProjectId,target,targetUser,request)}),receipt.Items.Select(item=>new ProjectStandardImportItemPreview(item.SourceTestCaseId,item.Title??"",item.Status,item.TestCaseId,item.TestCaseUniqueId,[])).ToArray()){Containers=[.. receipt.Containers.Select(c=>new ProjectStandardImportContainerPreview(c.SourceTestUnitId,c.Title??"","",c.Status,c.TestUnitId,c.TestUnitUniqueId,[]))]},receipt);
    }
    /// <summary>
    /// Unlike replay, this lookup checks only target and actor, not the command hash. A wrong
    /// version gives StateInvalid, while a foreign target or actor gives Forbidden.
    /// </summary>
    public static ProjectStandardImportReceipt? GetReceipt(Project target,User targetUser,Guid operationId){if(operationId==Guid.Empty)throw Error("Invalid");using var tx=OpenTargetTransaction(target,operationId,false);RequireActor(target,targetUser,tx);if(Receipt(target,tx,operationId) is not { } saved)return null;if(saved.Version!=1)throw Error("StateInvalid");if(saved.TargetProject!=target.UniqueID||saved.Actor!=targetUser.UniqueID)throw Error("Forbidden");return FilterReceipt(target,targetUser,tx,saved.Receipt);}
    /// <summary>
    /// The "N" format writes the Guid as 32 hex digits without hyphens.
    /// </summary>
    static string ReceiptKey(Guid operation)=>"Receipt."+operation.ToString("N");
    /// <summary>
    /// Walks AggregateException members and InnerException chains recursively looking for VistaDB
    /// error id 163.
    /// </summary>
    static bool IsVistaLockTimeout(Exception exception){
        if(exception is VistaDB.Diagnostic.VistaDBException database) {
            if(database.ErrorId==163||database.Contains(163)) return true;
        }
        if(exception is AggregateException aggregate) {
            if(aggregate.InnerExceptions.Any(IsVistaLockTimeout)) return true;
        }
        return exception.InnerException is not null&&IsVistaLockTimeout(exception.InnerException);
    }
    static ProjectStandardImportReceipt ApplyPrepared(Project source,Project target,User targetUser,ProjectStandardImportRequest request,string expectedFingerprint,PortableSource snapshot)
        => ExecuteStandardsApply(target.UniqueID,request.OperationId,()=>ApplyPreparedCore(source,target,targetUser,request,expectedFingerprint,snapshot));
    /// <summary>
    /// Only exceptions that match the conflict test are logged and rethrown wrapped. All other
    /// exceptions pass through unchanged.
    /// </summary>
    static ProjectStandardImportReceipt ExecuteStandardsApply(Guid projectId,Guid operationId,Func<ProjectStandardImportReceipt> apply){
        try{return apply();}
        catch(Exception exception) when(IsVistaTransactionConflict(exception)){
            LogCentral.Current.Warn(exception,$"Standards operation {operationId:D} in target project {projectId:D} was blocked by a VistaDB transaction conflict. No automatic database repair was attempted.");
            throw Error("DatabaseTransactionConflict",exception);
        }
    }
    static bool IsVistaTransactionConflict(Exception exception){
        if(exception is VistaDB.Diagnostic.VistaDBException database) {
            if(database.ErrorId==455||database.Contains(455)) return true;
        }
        if(exception is AggregateException aggregate) {
            if(aggregate.InnerExceptions.Any(IsVistaTransactionConflict)) return true;
        }
        return exception.InnerException is not null&&IsVistaTransactionConflict(exception.InnerException);
    }
    /// <summary>
    /// Definitions and their values are ordered by ID, so the fingerprint does not depend on the
    /// order the manager returns them in.
    /// </summary>
    static object DefinitionFingerprint(Project target)=>target.TestVariantManager.GetAllTestVariants().OrderBy(d=>d.ID).Select(d=>new{d.ID,d.UniqueID,d.Name,DescriptionRaw=d.GetDescriptionRaw(default),Description=d.GetDescription(default),d.OrderPosition,Values=d.Values.OrderBy(v=>v.ID).Select(v=>new{v.ID,v.UniqueID,v.Name,v.OrderPosition}).ToArray()}).ToArray();
    /// <summary>
    /// Appends blocker codes to the caller's list and can add the same code more than once.
    /// </summary>
    static void ValidateDefinitions(Project target,User user,ReleaseReviewTransaction tx,PortableItem source,List<string> blockers){ var existing=target.TestVariantManager.GetAllTestVariants();
        foreach(var definition in source.Content.VariantDefinitions){ var matches=existing.Where(d=>d.Name.Equals(definition.Name,StringComparison.OrdinalIgnoreCase)).ToArray();
            // More than one case-insensitive name match, or a single match that differs, adds
            // DefinitionConflict and skips that definition's values.
            if(matches.Length>1||(matches.Length==1&&!DefinitionMatches(matches[0],definition,source))){blockers.Add("DefinitionConflict");continue;}
            if(!matches.Any()&&!target.ObjectPermissionManager.HasLibraryManagerRole(tx,user))blockers.Add("DefinitionCreationForbidden");
            // With no matching definition, every value needs the library manager role. For
            // example, a new definition with three values checked for a non-manager adds
            // DefinitionCreationForbidden four times.
            foreach(var value in definition.Values){var values=matches.FirstOrDefault()?.Values.Where(v=>v.Name.Equals(value.Name,StringComparison.OrdinalIgnoreCase)).ToArray()??[];if(values.Length>1)blockers.Add("DefinitionConflict");if(values.Length==0&&!target.ObjectPermissionManager.HasLibraryManagerRole(tx,user))blockers.Add("DefinitionCreationForbidden");}}
        var available=source.Content.VariantDefinitions.SelectMany(d=>d.Values).Select(v=>v.ID).ToHashSet();
        // Each variant value id used by the test case must come from the source's own definitions,
        // or VariantDefinitionsMissing is added.
        if(source.Content.TestCase.Variants.SelectMany(v=>v.ValueIDs).Any(id=>!available.Contains(id)))blockers.Add("VariantDefinitionsMissing"); }
}
