/*
 * Runs one bulk change over library test cases in small increments, starting from a preview of
 * per-case inspections fixed when the job is built. Each Step call re-inspects the next ready
 * cases, applies the change only when nothing differs from the preview, and records both the
 * history and an undo entry. Undo runs only after every row is processed, walking the results
 * backwards and restoring cases whose current head still passes the history check. Both calls
 * check the owner first and hold one lock, and each returns a receipt built from the shared
 * results and undo state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
public sealed record LibraryBulkChange(string Revision, LibraryBulkUndo? Undo);
public sealed record LibraryBulkInspection(int CaseId, string Title, string Status, string Revision="", string State="");
/// <summary>Server-side bulk operation over library cases, processed in steps</summary>
public sealed class LibraryBulkJob
{
    /// <summary>
    /// Sets the batch size per Step call; for example, a 12-row preview is processed in batches of
    /// 5, 5 and 2.
    /// </summary>
    private const int CasesPerStep = 5;
    private readonly string projectId; private readonly int userId; private readonly LibraryBulkRequest request; private readonly LibraryBulkInspection[] preview; private readonly LibraryBulkUndoHistory history;
    /// <summary>
    /// The length of results is also the cursor into preview, because rows are appended strictly in
    /// preview order. The undo map is keyed by case id, and its entries are removed once they are
    /// undone.
    /// </summary>
    private readonly object gate = new(); private readonly List<LibraryBulkRow> results = new(); private readonly Dictionary<int, LibraryBulkUndo> undo = new();
    /// <summary>
    /// Reuses the client's RequestId as the receipt id, unless that id is empty.
    /// </summary>
    internal LibraryBulkJob(string projectId,int userId,LibraryBulkRequest request,LibraryBulkInspection[] preview,LibraryBulkUndoHistory history)
    {this.history=history;Id=request.RequestId==Guid.Empty?Guid.NewGuid():request.RequestId;this.projectId=projectId;this.userId=userId;this.request=request;this.preview=preview;}
    /// <summary>Public receipt identifier</summary>
    public Guid Id { get; }
    /// <summary>
    /// Compares case ids as sets, so order and duplicates are ignored. Variant ids are compared as
    /// sorted sequences, so order is ignored but duplicates still count. Null arrays on the other
    /// request never match.
    /// </summary>
    internal bool Matches(LibraryBulkRequest other)=>request.Fingerprint==other.Fingerprint&&request.Action==other.Action&&request.TargetUnitId==other.TargetUnitId&&request.ReviewGroupId==other.ReviewGroupId&&request.AttributeName==other.AttributeName&&request.AttributeValue==other.AttributeValue&&other.CaseIds!=null&&request.CaseIds.ToHashSet().SetEquals(other.CaseIds)&&other.VariantValueIds!=null&&request.VariantValueIds.Order().SequenceEqual(other.VariantValueIds.Order());
    /// <summary>Inspects again, skips terminal rows and processes five current ready cases</summary>
    public LibraryBulkReceipt Step(Project project,User user,ILogger logger)
    {VerifyOwner(project,user);lock(gate){
        // With 12 preview rows and 10 already done, end = min(10+5, 12) = 12.
        int end=Math.Min(results.Count+CasesPerStep,preview.Length);
        // A row that was not ready in the preview keeps its preview status. A ready row is
        // inspected again: a status that is no longer ready is reported as-is, and any field
        // change (record equality) becomes conflict. Only an identical row is applied. Exceptions
        // become a mapped status, and titles are blanked before each row is stored.
        while(results.Count<end){var prior=preview[results.Count];var row=LibraryBulkService.PublicRow(prior);if(prior.Status=="ready")try{var current=LibraryBulkCaseMutation.Inspect(project,user,prior.CaseId,request);if(current.Status!="ready")row=LibraryBulkService.PublicRow(current);else if(current!=prior)row=row with{Status="conflict"};else{var change=LibraryBulkCaseMutation.Apply(project,user,request,prior);history.Applied(prior.CaseId,prior.Revision,change.Revision,request.Action);if(change.Undo!=null)undo.Add(prior.CaseId,change.Undo);row=row with{Status="changed"};}}catch(Exception exception){row=row with{Status=ErrorStatus(exception,logger,prior.CaseId)};}results.Add(row with {Title=""});}
        return Receipt();
    }}
    /// <summary>Restores only cases whose heads still match recorded receipts</summary>
    public LibraryBulkReceipt Undo(Project project,User user,ILogger logger)
    {VerifyOwner(project,user);lock(gate){
        // Undo is refused with conflict while rows are still unprocessed.
        if(results.Count!=preview.Length)throw new LibraryBulkException("conflict");
        // Each entry's revision is replaced with the current head before restoring. Successful
        // entries are removed, so calling Undo again skips them, while failed entries keep their
        // undo data.
        for(int i=results.Count-1;i>=0;--i){var row=results[i];if(undo.TryGetValue(row.CaseId,out var entry))try{var head=TestCaseVersionService.Head(project,user,row.CaseId);if(!history.CanUndo(row.CaseId,request.Action,entry.Revision,head))throw new LibraryBulkException("conflict");var restored=LibraryBulkCaseMutation.Undo(project,user,entry with{Revision=head});history.Reverted(row.CaseId,entry.Revision,head,restored,request.Action);results[i]=row with{Status="undone"};undo.Remove(row.CaseId);}catch(Exception exception){results[i]=row with{Status=ErrorStatus(exception,logger,row.CaseId)};}}
        return Receipt();
    }}
    /// <summary>
    /// The receipt is done once every preview row has a result. Undo is offered only when the job
    /// is done and undo entries remain.
    /// </summary>
    private LibraryBulkReceipt Receipt()=>new(Id,results.Count,preview.Length,results.Count==preview.Length,results.Count==preview.Length&&undo.Count>0,results.ToArray());
    /// <summary>
    /// Requires the same project id, the user's own project, an active user, and the original user
    /// id.
    /// </summary>
    private void VerifyOwner(Project project,User user){if(project.UniqueIDAsString!=projectId||user.Project!=project||!user.IsActive||user.ID!=userId)throw new LibraryBulkException("forbidden");}
    private static string ErrorStatus(Exception exception,ILogger logger,int id)
    {
        logger.LogWarning(exception,"Library bulk operation rejected for case {CaseId}",id);
        // Maps version error codes case-insensitively. Any unrecognized version code maps to
        // invalid, and any other unknown exception maps to failed.
        return exception switch
        {
            UnauthorizedAccessException => "forbidden",
            TestCaseVersionException version => version.Code.ToLowerInvariant() switch
            {
                "notfound" => "unavailable",
                "forbidden" => "forbidden",
                "conflict" or "stale" => "conflict",
                _ => "invalid"
            },
            LibraryBulkException local => local.Code,
            ArgumentException => "invalid",
            _ => "failed"
        };
    }
}
/// <summary>Bulk operation request sent by the client</summary>
public sealed class LibraryBulkRequest
{
    public string Action { get; init; } = "";
    public int TargetUnitId { get; init; }
    public int ReviewGroupId { get; init; }
    public int[] CaseIds { get; init; } = Array.Empty<int>();
    public string AttributeName { get; init; } = "";
    public string AttributeValue { get; init; } = "";
    /// <summary>Selected managed values for a repeated variant input.</summary>
    public int[] VariantValueIds { get; init; } = Array.Empty<int>();
    public Guid RequestId { get; init; }
    public string Fingerprint { get; init; } = "";
}
public sealed record LibraryBulkUndo(int CaseId,string Revision,int PreviousUnitId,int AppliedUnitId,TestLibraryObjectAttributeInput PreviousAttribute,int AppliedAttributeId,string AppliedValue,int PreviousSiblingIndex=0);
public sealed record LibraryBulkRow(int CaseId,string Title,string Status);
public sealed record LibraryBulkPreview(string Fingerprint,LibraryBulkRow[] Rows);
