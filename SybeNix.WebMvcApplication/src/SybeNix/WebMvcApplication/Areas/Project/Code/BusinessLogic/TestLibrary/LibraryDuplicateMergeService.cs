/*
 * Merges a duplicate test case (source) into another (target) in two steps. Preview runs Prepare,
 * which reloads the actor and checks visibility, permissions, variant and quick-table
 * compatibility, then signs a fingerprint over everything the merge would touch. Apply runs
 * Prepare again inside TestCaseMergeTransaction.Execute and goes ahead only if the fingerprint
 * still matches. The write path copies unmatched variants, moves requirement chain links, tickets
 * and comments, points template planned cases at the target's variants, and then moves the source
 * into an archive unit or deletes it to trash. Archive and GetArchives move a single case into an
 * archive unit without merging, and thrown conflicts become short result codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
public static class LibraryDuplicateMergeService {
 private static readonly TestLibraryBasicsService Basics=new();
 private static readonly TestLibraryStructureService Structure=new();
 /// <summary>
 /// Holds everything Prepare resolved, so the write path can use it without querying again: the
 /// reloaded actor, both cases, the chosen archive unit (null means delete to trash), the head
 /// revisions, the template planned cases, the map from source variant ID to target variant, the
 /// variants to copy, and the requirements, tickets and comments to move.
 /// </summary>
 private sealed record MergePlan(User Actor,TestCase Source,TestCase Target,
  TestUnit? Archive,string SourceRevision,string TargetRevision,
  PlannedTestCase[] Templates,Dictionary<int,TestCaseVariant> VariantMap,
  TestCaseVariant[] Copied,ReqChapter[] Requirements,BugTrackerItem[] Tickets,
  CommentState[] Comments);
 /// <summary>
 /// Stores one quick-table cell as its field and both value forms, so two tables can be compared by
 /// signing them.
 /// </summary>
 private sealed record QuickCellState(int FieldId,string? Value,string? ValueRaw);
 /// <summary>
 /// Stores a snapshot of one comment row for the fingerprint, so a comment whose state or hash
 /// changes between preview and apply causes a conflict.
 /// </summary>
 private sealed record CommentState(string Id,int State,string Hash);
 /// <summary>
 /// Returns Prepare's result and discards the plan, so nothing is written; a ready result carries
 /// the fingerprint that Apply expects.
 /// </summary>
 public static LibraryDuplicateMergeResult Preview(Project project,User user,LibraryDuplicateMergeRequest request)=>Prepare(project,user,request).Result;

 /// <summary>
 /// Performs the merge only if a fresh Prepare produces the caller's fingerprint exactly. Failures
 /// thrown as TestCaseVersionException with code Forbidden become denied and those with code
 /// Conflict become conflict. An IOException whose HResult has 32 or 33 in its low 16 bits becomes
 /// busy.
 /// </summary>
 public static LibraryDuplicateMergeResult Apply(Project project,User user,
  LibraryDuplicateMergeRequest request,string fingerprint) {
  // Rejects the fingerprint as invalid, before any transaction opens, if it is blank or any length
  // other than 64 characters.
  if(string.IsNullOrWhiteSpace(fingerprint)||fingerprint.Length!=64)
   return new LibraryDuplicateMergeResult("invalid");
  try {
   // Execute receives the work and a predicate that is true only for a succeeded result.
   return TestCaseMergeTransaction.Execute(project,(
    )=> {
    // Prepare runs again inside the transaction so that the checks and revisions reflect current
    // data rather than the data seen at preview.
    var (result,plan)=Prepare(project,user,request);
    // A missing plan means a refusal or archive-required, and that result is returned unchanged.
    if(plan is null) return result;
    // The fingerprint changes whenever any signed input changes between preview and apply, and
    // this includes a different request.
    if(!string.Equals(result.Fingerprint,fingerprint,StringComparison.Ordinal))
     return new LibraryDuplicateMergeResult("conflict");
    // Both version scopes open with the head revisions captured by Prepare (empty for quick cases)
    // before anything is written.
    using var targetScope=TestCaseVersionService.BeginChange(plan.Target,plan.Actor,plan.TargetRevision);
    using var sourceScope=TestCaseVersionService.BeginChange(plan.Source,plan.Actor,plan.SourceRevision);
    // Variants must be copied first, because the returned map holds the new copies that
    // RetargetPlannedCases needs for variants the target lacked.
    var map=CopyVariants(project,plan);
    TransferLinks(project,plan);
    RetargetPlannedCases(project,plan,map);
    // The target's change is completed once every write to it is done, before the source is moved
    // or deleted.
    targetScope.Complete(true);
    Guid? trashEntryId=null;
    // When an archive unit was chosen, the source is moved there, and a failed move aborts with
    // Conflict.
    if(plan.Archive is not null) {
     if(Structure.MoveTestCase(project,plan.Actor,plan.Source,plan.Archive).Code
      !=TestLibraryStructureCode.Succeeded)
      throw new TestCaseVersionException("Conflict");
     sourceScope.Complete(true);
    }
    else {
     // On the delete path, no planned case, variant reference or quick row may still point at the
     // source after retargeting. Passing no templates makes every leftover reference count.
     if(HasAnyPlanReferences(project,plan.Source.ID))
      throw new TestCaseVersionException("Conflict");
     var deleted=Structure.DeleteTestCase(project,plan.Actor,plan.Source);
     // The delete must succeed and produce a trash entry, whose ID is returned to the caller.
     if(deleted.Code!=TestLibraryStructureCode.Succeeded||deleted.TrashEntryId is null)
      throw new TestCaseVersionException("Conflict");
     trashEntryId=deleted.TrashEntryId;
    }
    // The success result keeps Prepare's counts but drops the fingerprint.
    return result with{Code="succeeded",Fingerprint=null,TrashEntryId=trashEntryId};
   },result=>result.Code=="succeeded");
  }
  catch(TestCaseVersionException ex) when(ex.Code is "Forbidden" or "Conflict")
   { return new LibraryDuplicateMergeResult(ex.Code=="Forbidden"?"denied":"conflict"); }
  catch(IOException ex) when((ex.HResult&65535)is 32 or 33)
   { return new LibraryDuplicateMergeResult("busy"); }
 }

 /// <summary>
 /// Lists the archive units the source case can move to. Returns an empty array when the actor is
 /// not valid, cannot see the case or cannot update it.
 /// </summary>
 public static LibraryDuplicateArchiveOption[] GetArchives(Project project,
  User user,int sourceCaseId) {
  var actor=RefreshActor(project,user);
  var source=actor is null?null:VisibleCase(project,actor,sourceCaseId);
  return source is not null&&Basics.CanUpdate(project,actor!,source)
   ?ArchiveTargets(project,actor!,source).Select(ToArchiveOption).ToArray()
   :Array.Empty<LibraryDuplicateArchiveOption>();
 }

 /// <summary>
 /// Moves one case into an archive unit without merging. It repeats the actor, visibility and
 /// update checks inside the transaction, and maps errors to result codes the same way Apply does.
 /// </summary>
 public static LibraryDuplicateMergeResult Archive(Project project,User user,
  int sourceCaseId,int archiveUnitId) {
  try {
   return TestCaseMergeTransaction.Execute(project,(
    )=> {
    var actor=RefreshActor(project,user);
    if(actor is null) return new LibraryDuplicateMergeResult("denied");
    var source=VisibleCase(project,actor,sourceCaseId);
    if(source is null) return new LibraryDuplicateMergeResult("unavailable");
    if(!Basics.CanUpdate(project,actor,source))
     return new LibraryDuplicateMergeResult("denied");
    // The unit must be one of the computed targets, which already exclude the case's current unit
    // and any unit the actor cannot move into.
    var target=ArchiveTargets(project,actor,source).FirstOrDefault(
     unit=>unit.ID==archiveUnitId);
    // A case that sits under an archive at any depth cannot be archived again.
    if(target is null||IsArchived(source.TestUnit))
     return new LibraryDuplicateMergeResult("invalid");
    // This scope opens without an expected revision, unlike the scopes in Apply.
    using var scope=TestCaseVersionService.BeginChange(source,actor);
    if(Structure.MoveTestCase(project,actor,source,target).Code
     !=TestLibraryStructureCode.Succeeded)
     throw new TestCaseVersionException("Conflict");
    scope.Complete(true);
    return new LibraryDuplicateMergeResult("succeeded",Disposition:"archive");
   },result=>result.Code=="succeeded");
  }
  catch(TestCaseVersionException ex) when(ex.Code is "Forbidden" or "Conflict")
   { return new LibraryDuplicateMergeResult(ex.Code=="Forbidden"?"denied":"conflict"); }
  catch(IOException ex) when((ex.HResult&65535)is 32 or 33)
   { return new LibraryDuplicateMergeResult("busy"); }
 }

 /// <summary>
 /// Walks from the unit up through its parents and returns true if any of them is an archive. The
 /// walk stops at null, at a non-positive ID, or at an ID it has already seen, so a cycle in the
 /// parent chain ends instead of looping.
 /// </summary>
 internal static bool IsArchived(TestUnit? unit) {
  for(var seen=new HashSet<int>();unit is not null&&unit.ID>0&&seen.Add(unit.ID);unit=unit.Parent)
   if(unit.IsArchive) return true;
  return false;
 }

 /// <summary>
 /// Returns a freshly loaded user for permission checks, or null. The passed user must have a
 /// positive ID and belong to this same project instance. Caches are cleared so that the reload and
 /// later permission checks read current data. Also returns null when library health is disabled,
 /// or when the user is gone, inactive or has a different UniqueID.
 /// </summary>
 private static User? RefreshActor(Project project,User user) {
  if(user.ID<=0||!ReferenceEquals(user.Project,project))
   return null;
  project.DataQuerier.CacheManager?.InvalidateData();
  project.ObjectPermissionManager.ClearCache();
  if(!project.Settings.LibraryHealthEnabled
   ||project.UserManager.GetUserByID(user.ID)is not {IsActive:true} actor
   ||actor.UniqueID!=user.UniqueID) return null;
  return actor;
 }

 /// <summary>
 /// Returns the case only if it exists, sits in a test unit, and the actor can view both the case
 /// and that unit. Otherwise returns null, which callers report as unavailable.
 /// </summary>
 private static TestCase? VisibleCase(Project project,User actor,int id) {
  var item=project.TestCaseManager.GetTestCaseByID(id);
  if(item?.TestUnit is not {} unit
   ||!new TestCaseTreeController(project,actor).CanViewTestCase(item)
   ||!new TestUnitTreeController(project,actor).CanViewTestUnit(unit)) return null;
  return item;
 }

 /// <summary>
 /// Returns the archive units, other than the source's own unit, that the actor may move the source
 /// into. They are ordered by ID so that the list, the fingerprint and the single-option default
 /// stay stable.
 /// </summary>
 private static TestUnit[] ArchiveTargets(Project project,User actor,TestCase source)
  =>project.TestUnitManager.GetAllTestUnits().Where(unit=>unit.IsArchive
   &&unit.ID!=source.TestUnitID&&Structure.CanMove(project,actor,source,unit))
   .OrderBy(unit=>unit.ID).ToArray();

 private static LibraryDuplicateArchiveOption ToArchiveOption(TestUnit unit)
  =>new(unit.ID,unit.TitleIntelligent??string.Empty);

 /// <summary>
 /// Runs every check for a merge without writing anything, in this order: request shape, actor,
 /// visibility, quick and archive state, permissions, template editing, quick tables, variant
 /// mapping and requirement link rules. Each failure returns a code and no plan. On success it
 /// picks how the source is disposed of, reads the revisions and signs the fingerprint.
 /// </summary>
 private static (LibraryDuplicateMergeResult Result,MergePlan? Plan) Prepare(
  Project project,User user,LibraryDuplicateMergeRequest request) {
  // IDs must be positive and distinct. A null ArchiveUnitId passes, because the pattern <=0 does
  // not match null.
  if(request.SourceCaseId<=0||request.TargetCaseId<=0
   ||request.SourceCaseId==request.TargetCaseId
   ||request.ArchiveUnitId is <=0)
   return (new LibraryDuplicateMergeResult("invalid"),null);
  var actor=RefreshActor(project,user);
  if(actor is null) return (new LibraryDuplicateMergeResult("denied"),null);
  var source=VisibleCase(project,actor,request.SourceCaseId);
  var target=VisibleCase(project,actor,request.TargetCaseId);
  if(source is null||target is null)
   return (new LibraryDuplicateMergeResult("unavailable"),null);
  // A quick case cannot be merged with a non-quick case, and neither case may be archived.
  if(source.IsQuick!=target.IsQuick||IsArchived(source.TestUnit)
   ||IsArchived(target.TestUnit))
   return (new LibraryDuplicateMergeResult("invalid"),null);
  // Besides update rights on both cases, moving the source's content must not reach a wider
  // audience; see CanTransferAudience.
  if(!Basics.CanUpdate(project,actor,source)||!Basics.CanUpdate(project,actor,target)
   ||!CanWriteMergeCase(project,actor,source)||!CanWriteMergeCase(project,actor,target)
   ||!CanTransferAudience(project,source,target))
   return (new LibraryDuplicateMergeResult("denied"),null);
  // Reads every planned test case of the source, including those in runs. Only template-context
  // cases are retargeted, and the actor must be able to edit each of them.
  var plans=ReadPlans(project,source.ID);
  var templates=plans.Where(item=>item.IsTemplateContext).ToArray();
  if(templates.Any(item=>!CanEditTemplate(project,actor,item)))
   return (new LibraryDuplicateMergeResult("denied"),null);
  string? quickFingerprint=null;
  // A quick source can merge only when there are no templates and no template quick rows or cells
  // that reference it, and its table is identical to the target's.
  if(source.IsQuick&&(templates.Length!=0||HasUnmappedQuickTemplateSources(project,source.ID)
   ||!TryMatchQuickTables(source,target,out quickFingerprint)))
   return (new LibraryDuplicateMergeResult("quick-mapping"),null);
  var sourceVariants=source.Variants.OrderBy(item=>item.ID).ToArray();
  var targetVariants=target.Variants.OrderBy(item=>item.ID).ToArray();
  if(!TryMapVariants(sourceVariants,targetVariants,request.IncludeVariants,
   templates,out var variantMap,out var copied))
   return (new LibraryDuplicateMergeResult("variant-mapping"),null);
  // Requirements and tickets are sorted by ID so that the fingerprint stays stable.
  var requirements=source.GetChainedItems(true,false).OfType<ReqChapter>()
   .OrderBy(item=>item.ID).ToArray();
  var tickets=new BugTrackerItemManager(project).GetBugTrackerItemsForObject(source)
   .OrderBy(item=>item.ID).ToArray();
  var requirementLinks=new TestLibraryRequirementLinkService();
  // Every linked requirement must pass both the unlink check on the source and the link check on
  // the target.
  if(requirements.Any(item=>!requirementLinks.Validate(project,actor,source.ID,
   item.ID,TestLibraryRequirementLinkOperation.Unlink).IsSuccess
   ||!requirementLinks.Validate(project,actor,target.ID,item.ID,
   TestLibraryRequirementLinkOperation.Link).IsSuccess))
   return (new LibraryDuplicateMergeResult("denied"),null);
  var comments=ReadComments(project,source.ID);
  var archives=ArchiveTargets(project,actor,source);
  // Deleting to trash is possible only when the source is non-quick, has no references left after
  // retargeting, the trash table exists and the actor may delete.
  var hasTrash=!source.IsQuick&&!HasUnretargetedReferences(project,source.ID,templates)
   &&project.DataQuerier.ContainsTable("[ProjectTrashEntries]")
   &&Structure.CanDelete(project,actor,source);
  // With no requested unit, trash is chosen if it is possible, otherwise the only archive option
  // if there is exactly one. A requested unit must be one of the options. Example: options 12 and
  // 40, no request and no trash give null, so the result is archive-required.
  var archive=request.ArchiveUnitId is null
   ?hasTrash?null:archives.Length==1?archives[0]:null
   :archives.FirstOrDefault(unit=>unit.ID==request.ArchiveUnitId);
  var archiveOptions=archives.Select(ToArchiveOption).ToArray();
  if(request.ArchiveUnitId!=null&&archive is null)
   return (new LibraryDuplicateMergeResult("invalid",Archives:archiveOptions),null);
  // The root is trash only when no archive unit is picked and trash is possible; otherwise it is
  // archive.
  var root=archive is null&&hasTrash?"trash":"archive";
  // Quick cases have no tracked revision, so an empty string goes into both the fingerprint and
  // the version scope.
  var sourceRevision=source.IsQuick?string.Empty:TestCaseVersionService.Head(project,actor,source.ID);
  var targetRevision=target.IsQuick?string.Empty:TestCaseVersionService.Head(project,actor,target.ID);
  // Non-template planned cases stay on the source and are only counted and fingerprinted.
  // visibleTemplates counts those the actor can see.
  var displayedTemplates=plans.Where(item=>!item.IsTemplateContext).ToArray();
  var visibleTemplates=displayedTemplates.Count(item=>CanSeePlan(project,actor,item));
  // Signs everything the merge depends on: project and user identity, the request, both cases, the
  // quick table, both link chains, requirement link state, ticket states, comments, revisions and
  // disposal. It also includes every planned case, and for templates their variant and value
  // references.
  var fingerprint=TestLibraryEditFingerprint.Sign(new{
   Actor=project.UniqueID,User=actor.UniqueID,Request=request,Source=TestLibraryEditFingerprint.Create(source),
   Target=TestLibraryEditFingerprint.Create(target),QuickFingerprint=quickFingerprint,
   Chain=source.GetChainUniqueIDs().Order().ToArray(),
   TargetChain=target.GetChainUniqueIDs().Order().ToArray(),
   Requirements=requirements.Select(item=>new{item.ID,
    Fingerprint=requirementLinks.Fingerprint(target,item)}).ToArray(),
   Tickets=tickets.Select(item=>new{item.ID,item.IssueID,item.AlternativeIssueID,item.State}).ToArray(),
   Comments=comments,SourceRevision=sourceRevision,TargetRevision=targetRevision,
   Root=root,ArchiveTarget=archive is null?null:TestLibraryEditFingerprint.Create(archive),
   VisibleTemplateCount=visibleTemplates,
   Templates=displayedTemplates.Select(item=>new{item.ID,item.UniqueID,item.TestPlanID,item.TestRunID}).ToArray(),
   TemplateMutations=templates.Select(item=>new{item.ID,item.UniqueID,item.TestPlanID,
    Variants=item.Variants.OrderBy(variant=>variant.ID).Select(variant=>new{variant.ID,
     variant.TestCaseVariantID,Values=variant.PlannedTestCaseVariantValues.OrderBy(value=>value.ID)
      .Select(value=>new{value.ID,value.TestCaseVariantValueID,value.TestVariantValueID}).ToArray()}).ToArray()}).ToArray()});
  // An archive-required result carries neither a fingerprint nor a plan, so Apply cannot go ahead
  // until a unit is chosen. Otherwise the result is ready and carries the counts and the options.
  return (new LibraryDuplicateMergeResult((archive is null&&!hasTrash)?"archive-required":"ready",
   (archive is null&&!hasTrash)?null:fingerprint,requirements.Length,tickets.Length,comments.Length,copied.Length,
   templates.Length,visibleTemplates,root,archiveOptions),
   (archive is null&&!hasTrash)?null:new MergePlan(actor,source,target,archive,
   sourceRevision,targetRevision,templates,variantMap,copied,requirements,tickets,comments));
 }

 /// <summary>
 /// Returns true when user management is disabled. Otherwise returns true only if every active user
 /// who can view the target can also view the source, so merged content reaches no one who could
 /// not see it before.
 /// </summary>
 private static bool CanTransferAudience(Project project,TestCase source,TestCase target)
  =>project.Settings.IsUserManagementDisabled||project.UserManager.GetAllUsers()
   .Where(candidate=>candidate.IsActive).All(candidate=> {
    var tree=new TestCaseTreeController(project,candidate);
    return !tree.CanViewTestCase(target)||tree.CanViewTestCase(source);
   });

 /// <summary>
 /// For quick cases, checks only the object Write permission on the case itself. Other cases use
 /// the version service's write check.
 /// </summary>
 private static bool CanWriteMergeCase(Project project,User actor,TestCase item)
  =>item.IsQuick
   ?project.ObjectPermissionManager.HasUserPermissionOnObject(actor,item,
    AllowedObjectPermissions.Write,ChildCheckMode.SelfOnly)
   :TestCaseVersionService.CanWrite(project,actor,item);

 /// <summary>
 /// Accepts a quick pair only if both cases use the same positive style and each has exactly one
 /// variant, which is primary and has the same value key. Both tables must also read cleanly and
 /// sign to the same value. The output fingerprint adds row IDs and each field's modification date,
 /// so later edits to rows or fields change it.
 /// </summary>
 private static bool TryMatchQuickTables(TestCase source,TestCase target,
  out string? fingerprint) {
  fingerprint=null;
  if(source.QuickStyleID<=0||source.QuickStyleID!=target.QuickStyleID
   ||source.QuickStyle is not {} style||source.Variants.Count!=1
   ||target.Variants.Count!=1||!source.PrimaryVariant.IsPrimary
   ||!target.PrimaryVariant.IsPrimary||VariantKey(source.PrimaryVariant)!=VariantKey(target.PrimaryVariant))
   return false;
  // Orders the fields by position and then by ID; their IDs decide which cells are allowed.
  var fields=style.Fields.OrderBy(field=>field.OrderPosition).ThenBy(field=>field.ID).ToArray();
  var fieldIds=fields.Select(field=>field.ID).ToHashSet();
  if(!TryReadQuickTable(source.PrimaryVariant,fieldIds,out var sourceRows,out var sourceTable)
   ||!TryReadQuickTable(target.PrimaryVariant,fieldIds,out var targetRows,out var targetTable))
   return false;
  var tableFingerprint=TestLibraryEditFingerprint.Sign(sourceTable);
  if(!string.Equals(tableFingerprint,TestLibraryEditFingerprint.Sign(targetTable),
   StringComparison.Ordinal)) return false;
  fingerprint=TestLibraryEditFingerprint.Sign(new{
   StyleId=source.QuickStyleID,Table=tableFingerprint,SourceRows=sourceRows,
   TargetRows=targetRows,Fields=fields.Select(field=>new{field.ID,field.DateModified}).ToArray()});
  return true;
 }

 /// <summary>
 /// Reads a variant's quick rows, in OrderPosition order, into a table of cell states sorted by
 /// field. Both outputs are assigned before any check, so they exist even when the method returns
 /// false. Fails on no rows, repeated positions, rows with effective attributes, repeated or
 /// unknown fields, attachments, or contextual values.
 /// </summary>
 private static bool TryReadQuickTable(TestCaseVariant variant,HashSet<int> fieldIds,
  out int[] rowIds,out QuickCellState[][] table) {
  var rows=variant.QuickRows.OrderBy(row=>row.OrderPosition).ToArray();
  rowIds=rows.Select(row=>row.ID).ToArray();table=new QuickCellState[rows.Length][];
  if(rows.Length==0||rows.Select(row=>row.OrderPosition).Distinct().Count()!=rows.Length)
   return false;
  for(var index=0;index<rows.Length;index++) {
   var row=rows[index];
   if(row.CumulatedEffectiveAttributes.Count!=0) return false;
   var cells=row.Cells.OrderBy(cell=>cell.QuickStyleFieldID).ToArray();
   if(cells.Select(cell=>cell.QuickStyleFieldID).Distinct().Count()!=cells.Length
    ||cells.Any(cell=>!fieldIds.Contains(cell.QuickStyleFieldID)
     ||cell.Attachments?.Count>0||HasContextualCellValue(cell.Value)
     ||HasContextualCellValue(cell.ValueRaw)))
    return false;
   table[index]=cells.Select(cell=>new QuickCellState(cell.QuickStyleFieldID,
    cell.Value,cell.ValueRaw)).ToArray();
  }
  return true;
 }

 /// <summary>
 /// Treats any value containing '&lt;' or the editor's images-folder placeholder (compared
 /// case-insensitively) as contextual. A null value is not contextual.
 /// </summary>
 private static bool HasContextualCellValue(string? value)
  => value?.Contains('<')==true||value?.Contains(
   RalvenorHtmlEditControl.Code.Html.HtmlImageHelper.ImagesFolderPathPlaceHolder,
   StringComparison.OrdinalIgnoreCase)==true;

 /// <summary>
 /// Limits the quick-template queries to the source's variants and to planned cases without a run.
 /// Because of the LEFT JOINs, a missing planned case also matches, since its run ID reads as NULL.
 /// </summary>
 private const string QuickTemplateReferenceClause=
  "WHERE [V].[TestCaseID]=@case AND ([P].[TestRunID] IS NULL OR [P].[TestRunID]<=0)";

 /// <summary>
 /// Returns true when any planned quick row or quick cell outside a run still points at one of the
 /// source's quick rows or cells.
 /// </summary>
 private static bool HasUnmappedQuickTemplateSources(Project project,int sourceId)
  =>ReferencingRows(project,sourceId,
   "SELECT [Q].[ID] FROM [RunnableTestCaseQuickRows] [Q]\r\nINNER JOIN [TestCaseQuickRows] [T] ON [Q].[TestCaseQuickRowID]=[T].[ID]\r\nINNER JOIN [TestCaseVariants] [V] ON [T].[TestCaseVariantID]=[V].[ID]\r\nLEFT JOIN [RunnableTestCaseVariants] [R] ON [Q].[RunnableTestCaseVariantID]=[R].[ID]\r\nLEFT JOIN [RunnableTestCases] [P] ON [R].[RunnableTestCaseID]=[P].[ID]\r\n"+
   QuickTemplateReferenceClause).Length!=0
   ||ReferencingRows(project,sourceId,
   "SELECT [C].[ID] FROM [RunnableTestCaseQuickCells] [C]\r\nINNER JOIN [TestCaseQuickCells] [S] ON [C].[TestCaseQuickCellID]=[S].[ID]\r\nINNER JOIN [TestCaseQuickRows] [T] ON [S].[TestCaseQuickRowID]=[T].[ID]\r\nINNER JOIN [TestCaseVariants] [V] ON [T].[TestCaseVariantID]=[V].[ID]\r\nLEFT JOIN [RunnableTestCaseQuickRows] [Q] ON [C].[RunnableTestCaseQuickRowID]=[Q].[ID]\r\nLEFT JOIN [RunnableTestCaseVariants] [R] ON [Q].[RunnableTestCaseVariantID]=[R].[ID]\r\nLEFT JOIN [RunnableTestCases] [P] ON [R].[RunnableTestCaseID]=[P].[ID]\r\n"+
   QuickTemplateReferenceClause).Length!=0;

 /// <summary>
 /// Loads every planned test case of the source, in a run or not, ordered by ID.
 /// HasUnretargetedReferences compares this count with the number of templates.
 /// </summary>
 private static PlannedTestCase[] ReadPlans(Project project,int sourceId)
  =>project.TestRunManager.GetPlannedTestCases($"SELECT * FROM [RunnableTestCases] WHERE [TestCaseID]={sourceId} ORDER BY [ID]").ToArray();

 /// <summary>
 /// The plan must exist with a positive ID and be viewable, and so must the planned case. A case
 /// that belongs to a run (TestRunID&gt;0) also needs its run loaded and viewable.
 /// </summary>
 private static bool CanSeePlan(Project project,User actor,PlannedTestCase item) {
  var plan=item.TestPlan;
  return plan?.ID>0&&new TestPlanTreeController(project,actor).CanViewTestPlan(plan)
   &&new PlannedTestCaseTreeController(project,actor).CanViewPlannedTestCase(item)
   &&(item.TestRunID<=0||item.TestRun is {ID:>0} run
    &&new TestRunTreeController(project,actor).CanViewTestRun(run));
 }

 /// <summary>
 /// Editing a template requires visibility of the test plan root, visibility of the planned case
 /// and edit rights on its plan.
 /// </summary>
 private static bool CanEditTemplate(Project project,User actor,PlannedTestCase item)
  =>new RootNodeTreeController(project,actor).CanViewTestPlanRoot()
   &&CanSeePlan(project,actor,item)
   &&new TestPlanUserActionsController(project,actor).CanEditTestPlan(item.TestPlan);

 /// <summary>
 /// Returns true when anything besides the given templates refers to the source. That covers a
 /// planned case count that differs from the template count, runnable variants or values that point
 /// at source variants but are not owned by the templates, and any quick row on the source.
 /// Example: three planned cases with two templates return true at the first check.
 /// </summary>
 private static bool HasUnretargetedReferences(Project project,int sourceId,
  PlannedTestCase[] templates) {
  if(ReadPlans(project,sourceId).Length!=templates.Length) return true;
  var knownTemplateVariants=templates.SelectMany(item=>item.Variants).ToArray();
  var variants=ReferencingRows(project,sourceId,
   "SELECT [R].[ID] FROM [RunnableTestCaseVariants] [R]\r\nINNER JOIN [TestCaseVariants] [V] ON [R].[TestCaseVariantID]=[V].[ID]\r\nWHERE [V].[TestCaseID]=@case");
  var values=ReferencingRows(project,sourceId,
   "SELECT [R].[ID] FROM [RunnableTestCaseVariantValues] [R]\r\nINNER JOIN [TestCaseVariantValues] [W] ON [R].[TestCaseVariantValueID]=[W].[ID]\r\nINNER JOIN [TestCaseVariants] [V] ON [W].[TestCaseVariantID]=[V].[ID]\r\nWHERE [V].[TestCaseID]=@case");
  return variants.Except(knownTemplateVariants.Select(item=>item.ID)).Any()
   ||values.Except(knownTemplateVariants.SelectMany(item=>item.PlannedTestCaseVariantValues)
    .Select(item=>item.ID)).Any()||HasQuickRows(project,sourceId);
 }

 private static int[] ReferencingRows(Project project,int sourceId,string query)
  =>project.DataQuerier.ExecuteTable(query,Parameter(project,"@case",sourceId))
   ?.Rows.Cast<DataRow>().Select(row=>Convert.ToInt32(row["ID"]))
   .ToArray()??Array.Empty<int>();

 /// <summary>
 /// Excuses no templates, so any planned case or reference at all counts. Apply calls this after
 /// retargeting.
 /// </summary>
 private static bool HasAnyPlanReferences(Project project,int sourceId)
  =>HasUnretargetedReferences(project,sourceId,Array.Empty<PlannedTestCase>());

 /// <summary>
 /// Counts the quick rows across all of the source's variants.
 /// </summary>
 private static bool HasQuickRows(Project project,int sourceId)
  =>Convert.ToInt32(project.DataQuerier.ExecuteValue(
   "SELECT COUNT(*) FROM [TestCaseQuickRows] [Q]\r\nINNER JOIN [TestCaseVariants] [V] ON [Q].[TestCaseVariantID]=[V].[ID]\r\nWHERE [V].[TestCaseID]=@case",
   Parameter(project,"@case",sourceId)))!=0;

 /// <summary>
 /// For each template, points every planned variant at its mapped target variant, then its values,
 /// then moves the planned case itself. The map must already include the copied variants. Each
 /// UPDATE also matches the old reference, so a row that has since changed is left alone. The
 /// planned case moves only if it still belongs to the source and has no run.
 /// </summary>
 private static void RetargetPlannedCases(Project project,MergePlan plan,
  Dictionary<int,TestCaseVariant> map) {
  var querier=project.DataQuerier;
  foreach(var planned in plan.Templates) {
   foreach(var variant in planned.Variants.Where(variant=>variant.TestCaseVariantID>0)) {
    // A source variant missing from the map aborts the whole merge with Conflict.
    if(!map.TryGetValue(variant.TestCaseVariantID,out var replacement))
     throw new TestCaseVersionException("Conflict");
    querier.ExecuteNonQuery(
     "UPDATE [RunnableTestCaseVariants] SET [TestCaseVariantID]=@replacement\r\nWHERE [ID]=@id AND [RunnableTestCaseID]=@planned AND [TestCaseVariantID]=@source",
      querier.CreateParameterCollection(querier.CreateParameter("@replacement",replacement.ID),
       querier.CreateParameter("@id",variant.ID),querier.CreateParameter("@planned",planned.ID),
       querier.CreateParameter("@source",variant.TestCaseVariantID)),new("RunnableTestCaseVariants"));
    RetargetVariantValues(project,variant,replacement);
   }
   querier.ExecuteNonQuery(
    "UPDATE [RunnableTestCases] SET [TestCaseID]=@target\r\nWHERE [ID]=@id AND [TestCaseID]=@source AND ([TestRunID] IS NULL OR [TestRunID]<=0)",
    querier.CreateParameterCollection(querier.CreateParameter("@target",plan.Target.ID),
     querier.CreateParameter("@id",planned.ID),querier.CreateParameter("@source",plan.Source.ID)),
    new("RunnableTestCases"));
  }
 }

 /// <summary>
 /// Matches each planned value that has a reference to the replacement's value with the same
 /// TestVariantValueID. If none matches, the merge aborts with Conflict.
 /// </summary>
 private static void RetargetVariantValues(Project project,
  SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant variant,
  TestCaseVariant replacement)
 {
  var querier=project.DataQuerier;
  foreach(var value in variant.PlannedTestCaseVariantValues.Where(item=>item.TestCaseVariantValueID>0)) {
   var target=replacement.TestCaseVariantValues.SingleOrDefault(candidate=>
    candidate.TestVariantValueID==value.TestVariantValueID)??throw new TestCaseVersionException("Conflict");
   querier.ExecuteNonQuery(
    "UPDATE [RunnableTestCaseVariantValues] SET [TestCaseVariantValueID]=@replacement\r\nWHERE [ID]=@id AND [RunnableTestCaseVariantID]=@variant AND [TestCaseVariantValueID]=@source",
    querier.CreateParameterCollection(querier.CreateParameter("@replacement",target.ID),
     querier.CreateParameter("@id",value.ID),querier.CreateParameter("@variant",variant.ID),
     querier.CreateParameter("@source",value.TestCaseVariantValueID)),
    new("RunnableTestCaseVariantValues"));
  }
 }

 private static Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetParameterCollection Parameter(
  Project project,string name,int value)
  =>project.DataQuerier.CreateParameterCollection(project.DataQuerier.CreateParameter(name,value));

 /// <summary>
 /// Snapshots the source's comment rows in ID order; a missing hash reads as an empty string.
 /// </summary>
 private static CommentState[] ReadComments(Project project,int sourceId)
  =>project.DataQuerier.ExecuteTable(
    "SELECT [ID],[State],[RequestHash] FROM [ObjectComments]\r\nWHERE [ObjectKind]='test-case' AND [ObjectID]=@source ORDER BY [ID]",
    Parameter(project,"@source",sourceId))?.Rows.Cast<DataRow>().Select(row=>new
    CommentState(Convert.ToString(row["ID"])!,Convert.ToInt32(row["State"]),
    Convert.ToString(row["RequestHash"])??string.Empty)).ToArray()??Array.Empty<CommentState>();

 /// <summary>
 /// Requirement chain IDs found on the source are added to the target's chain, where the union
 /// drops duplicates, and removed from the source. Each ticket gets the target as owner and is
 /// stored. All of the source's comments are re-pointed in one update.
 /// </summary>
 private static void TransferLinks(Project project,MergePlan plan) {
  var sourceChain=(IChainElement)plan.Source;var targetChain=(IChainElement)plan.Target;
  if(plan.Requirements.Length!=0) {
   var current=sourceChain.GetChainUniqueIDs();
   // Only IDs that belong to a merged requirement and are on the source's chain move; other chain
   // entries stay on the source.
   var moved=plan.Requirements.SelectMany(item=>((IChainElement)item).GetChainUniqueIDs())
    .Intersect(current,StringComparer.Ordinal).ToArray();
   targetChain.SetChainUniqueIDs(targetChain.GetChainUniqueIDs()
    .Union(moved,StringComparer.Ordinal).ToArray());
   sourceChain.SetChainUniqueIDs(current.Except(moved,StringComparer.Ordinal).ToArray());
  }
  foreach(var ticket in plan.Tickets) {
   ticket.OwnerObject=plan.Target;ticket.Store();
  }
  if(plan.Comments.Length!=0) {
   var querier=project.DataQuerier;
   querier.ExecuteNonQuery(
    "UPDATE [ObjectComments] SET [ObjectID]=@target\r\nWHERE [ObjectKind]='test-case' AND [ObjectID]=@source",
    querier.CreateParameterCollection(querier.CreateParameter("@target",plan.Target.ID),
     querier.CreateParameter("@source",plan.Source.ID)),new("ObjectComments"));
  }
 }

 /// <summary>
 /// Pairs source variants with target variants by value key, and keys must be unique on both sides.
 /// An unmatched source variant is copied only when includeVariants is set and it has no quick
 /// rows; it maps to null until CopyVariants creates the copy. Otherwise it stays unmapped. Every
 /// template variant that references a source variant must end up mapped.
 /// </summary>
 private static bool TryMapVariants(TestCaseVariant[] source,TestCaseVariant[] target,
  bool includeVariants,PlannedTestCase[] templates,out Dictionary<int,TestCaseVariant> map,
  out TestCaseVariant[] copied) {
  map=new();var copiedList=new List<TestCaseVariant>();copied=Array.Empty<TestCaseVariant>();
  if(source.GroupBy(VariantKey).Any(group=>group.Count()>1)
   ||target.GroupBy(VariantKey).Any(group=>group.Count()>1)) return false;
  var targetByKey=target.ToDictionary(VariantKey,StringComparer.Ordinal);
  foreach(var variant in source) {
   var key=VariantKey(variant);
   // Example: source keys "1,2" and "1,3" against target "1,2". The first maps to the target's
   // variant. The second is copied, or, without includeVariants, causes a failure if any template
   // uses it.
   if(targetByKey.TryGetValue(key,out var match)) map.Add(variant.ID,match);
   else if(includeVariants) {
    if(variant.QuickRows.Count!=0) return false;
    map.Add(variant.ID,null!);copiedList.Add(variant);
   }
  }
  foreach(var variant in templates.SelectMany(item=>item.Variants))
   if(variant.TestCaseVariantID>0&&!map.ContainsKey(variant.TestCaseVariantID)) return false;
  copied=copiedList.ToArray();return true;
 }

 /// <summary>
 /// The key is the variant's value IDs, sorted and joined with commas; values 7 and 3 give "3,7".
 /// </summary>
 private static string VariantKey(TestCaseVariant variant)
  =>string.Join(",",variant.TestVariantValueIDs.Order());

 /// <summary>
 /// Starts from the matched entries of the map and adds a new copy on the target for each variant
 /// to copy, keyed by the source variant's ID.
 /// </summary>
 private static Dictionary<int,TestCaseVariant> CopyVariants(Project project,MergePlan plan) {
  var result=plan.VariantMap.Where(entry=>entry.Value is not null)
   .ToDictionary(entry=>entry.Key,entry=>entry.Value);
  if(plan.Copied.Length==0) return result;
  // Copies are placed after the target's highest position, which is 0 if the target has none. With
  // positions 1 and 2, the copies get 3, 4 and so on.
  var order=plan.Target.Variants.Select(item=>item.OrderPosition).DefaultIfEmpty(0).Max();
  var primary=plan.Target.Variants.Any(item=>item.IsPrimary);
  // Primary variants are copied first, so that the source's primary becomes the target's primary
  // when the target has none. Every later copy is non-primary.
  foreach(var variant in plan.Copied.OrderByDescending(item=>item.IsPrimary).ThenBy(item=>item.ID)) {
   if(variant.QuickRows.Count!=0) throw new TestCaseVersionException("Conflict");
   var copy=project.TestCaseManager.CreateNewTestCaseVariant();
   copy.CopyFrom(variant);copy.ResetID();copy.ResetUniqueID();
   copy.TestCase=plan.Target;copy.IsPrimary=!primary;primary=true;
   copy.OrderPosition=++order;copy.Store();
   foreach(var value in variant.TestCaseVariantValues) {
    var item=project.TestCaseManager.CreateNewTestCaseVariantValue();
    // Each value is copied with its attribute values materialized and linked to the new variant.
    // The variant then recalculates its hierarchy and value IDs and is stored again.
    item.CopyFrom(value,AttributeMaterialization.CopyValue);item.ResetID();item.ResetUniqueID();
    item.TestCaseVariant=copy;item.Store();
   }
   copy.RecalculateParentHierarchyIDs();copy.RecalculateVariantValueIDs();copy.Store();
   result.Add(variant.ID,copy);
  }
  return result;
 }
}
