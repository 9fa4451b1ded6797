/*
 * Builds the AI test-planning context for a project and user. It resolves the user's
 * release-context scopes, reads requirement, test plan, test run, risk signal and change manifest
 * data once, and turns each scope into a draft via ProjectAiTestPlanDraftMaterializer. The same
 * datasets and guidelines feed every scope, and each scope filters them by its own visible ids.
 * Create and CreateAsync differ only in guidelines: CreateAsync resolves them from the optional
 * service, while Create passes none. The result also lists test plans that have a nonzero stored
 * hash as visible packages.
 */
using System; using System.Collections.Generic; using System.Data; using System.Globalization; using System.Linq; using System.Threading; using System.Threading.Tasks; using RuntimeWebMain.AI.KnowledgeGuidelines; using RuntimeWebMain.AI.ProjectKnowledge; using RuntimeWebMain.AI.TestPlanning; using SybeNix.RuntimeClientServerShared.CommunicationModels.AI; using SybeNix.Runtime.Code.BusinessLogic.Base; using SybeNix.Runtime.Code.BusinessLogic.Projects; using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans; using SybeNix.Runtime.Code.BusinessLogic.UserManagement; using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines; using SybeNix.WebMvcApplication.Code.AI.ProjectChat; using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge; using SybeNix.WebMvcApplication.Code.AI.ReleaseContexts;
namespace SybeNix.WebMvcApplication.Code.AI.TestPlanning;
public sealed class ProjectAiTestPlanningMaterializer
{
 private readonly IProjectAiChatLinkBuilder linkBuilder; private readonly AiKnowledgeGuidelineResolutionService? guidelineResolutionService;
 /// <summary>
 /// The guideline service may be null, in which case CreateAsync produces no guideline evidence.
 /// </summary>
 public ProjectAiTestPlanningMaterializer(IProjectAiChatLinkBuilder links,AiKnowledgeGuidelineResolutionService? knowledgeGuidelines=null){linkBuilder=links;guidelineResolutionService=knowledgeGuidelines;}
 public ProjectAiTestPlanMaterializedContext Create(Project project,User user,CancellationToken cancellationToken)=>CreateCore(project,user,Array.Empty<AiResolvedKnowledgeGuideline>(),cancellationToken);
 /// <summary>
 /// Without a service this builds an empty resolution instead of awaiting, so both paths end in
 /// CreateCore with a guideline list.
 /// </summary>
 public async Task<ProjectAiTestPlanMaterializedContext> CreateAsync(Project project,User user,CancellationToken cancellationToken){var resolution=guidelineResolutionService is null?new AiKnowledgeGuidelineResolution(Array.Empty<AiResolvedKnowledgeGuideline>(),Array.Empty<AiKnowledgeGuidelineConflict>(),0,false):await guidelineResolutionService.ResolveAsync(project,"test-planning",AiDataZone.ProjectApps,cancellationToken);return CreateCore(project,user,resolution.Guidelines,cancellationToken);}
 private ProjectAiTestPlanMaterializedContext CreateCore(Project project,User user,IReadOnlyList<AiResolvedKnowledgeGuideline> guidelines,CancellationToken cancellationToken){
  // An invalid stored scope document returns a false flag with empty lists, before any knowledge
  // data is read.
  var scopes=new ProjectReleaseContextScopeResolver().Resolve(project,user); if(!scopes.StoredDocumentIsValid)return new(false,Array.Empty<ProjectAiTestPlanMaterializedReleaseContext>(),Array.Empty<ProjectAiTestPlanVisiblePackage>());
  var source=new GarravioProjectKnowledgeDataSource(project,user,linkBuilder);
  // Each dataset is read once here and shared by every scope below, rather than being read again
  // per release context.
  var requirements=source.Read("requirement",cancellationToken);var testPlans=source.Read("test_plan",cancellationToken);var testRuns=source.Read("test_run",cancellationToken);var risks=source.Read("release_risk_signal",cancellationToken);var changes=source.Read("change_manifest",cancellationToken);
  // DateTime.UtcNow is evaluated inside the lambda, so each scope gets its own observation time.
  var contexts=scopes.Contexts.Select(scope=>Materialize(scope,requirements,testPlans,testRuns,risks,changes,guidelines,DateTime.UtcNow)).ToArray();
  // ToDictionary throws if two plans share an ID.
  var hashes=new TestPlanController(project).GetAllTestPlansForUser(user).ToDictionary(plan=>plan.ID,plan=>plan.Hash);
  // Plans the controller did not return get hash 0 through GetValueOrDefault and are dropped, as
  // are items whose id converts to 0 or less.
  return new(true,contexts,testPlans.Items.Select(item=>{var id=Int(item,"id");return new ProjectAiTestPlanVisiblePackage(id,hashes.GetValueOrDefault(id),Text(item,"visualPath","title"));}).Where(item=>item.Id>0&&item.Hash!=0).ToArray());
 }
 private static ProjectAiTestPlanMaterializedReleaseContext Materialize(ProjectReleaseContextScope scope,ProjectKnowledgeDataSet requirements,ProjectKnowledgeDataSet testPlans,ProjectKnowledgeDataSet testRuns,ProjectKnowledgeDataSet risks,ProjectKnowledgeDataSet changes,IReadOnlyList<AiResolvedKnowledgeGuideline> guidelines,DateTime observedUtc){
  var requirementIds=scope.VisibleRequirementIds.ToHashSet();var planIds=scope.VisibleTestPlanIds.ToHashSet();var runIds=scope.VisibleTestRunIds.ToHashSet();
  // Guidelines become evidence titled like "Checklist (Version 3, Project)", built from Title,
  // ContentVersion and ScopeKind.
  var draft=new ProjectAiTestPlanDraftMaterializer().Materialize(new ProjectAiTestPlanDraftInput(scope.Context.Id,scope.Context.Title,scope.Context.StartDate,scope.Context.EndDate,scope.Context.ExternalReference,
   Objects(requirements,requirementIds,ProjectAiTestPlanEvidenceKind.Requirement),Objects(testPlans,planIds,ProjectAiTestPlanEvidenceKind.TestPlan),Objects(testRuns,runIds,ProjectAiTestPlanEvidenceKind.TestRun),
   RiskObjects(risks,scope.Context.Id),ChangeObjects(changes),observedUtc,guidelines.Select(item=>new ProjectAiTestPlanVisibleObject(ProjectAiTestPlanEvidenceKind.KnowledgeGuideline,item.SourceId,$"{item.Title} (Version {item.ContentVersion}, {item.ScopeKind})")).ToArray()));
  return new(scope.Context,draft);
 }
 /// <summary>
 /// Only items whose id is in the scope's permitted set are kept; the id becomes an
 /// invariant-culture reference string.
 /// </summary>
 private static IReadOnlyList<ProjectAiTestPlanVisibleObject> Objects(ProjectKnowledgeDataSet data,IReadOnlySet<int> permittedIds,ProjectAiTestPlanEvidenceKind kind)=>data.Items.Where(item=>permittedIds.Contains(Int(item,"id"))).Select(item=>new ProjectAiTestPlanVisibleObject(kind,Int(item,"id").ToString(CultureInfo.InvariantCulture),Text(item,"visualPath","title"))).ToArray();
 /// <summary>
 /// A risk is kept only if canAssess is true and its contextId equals the context Guid in "D" form,
 /// ignoring case; entries with an empty reference or title are removed.
 /// </summary>
 private static IReadOnlyList<ProjectAiTestPlanVisibleObject> RiskObjects(ProjectKnowledgeDataSet data,Guid contextId)=>data.Items.Where(item=>Bool(item,"canAssess")&&string.Equals(Text(item,"contextId"),contextId.ToString("D"),StringComparison.OrdinalIgnoreCase)).Select(item=>new ProjectAiTestPlanVisibleObject(ProjectAiTestPlanEvidenceKind.ReleaseRisk,Text(item,"id"),Text(item,"summary","title"))).Where(item=>item.Reference.Length>0&&item.Title.Length>0).ToArray();
 /// <summary>
 /// Change manifests are not filtered by scope: every context gets the same ten newest Active
 /// entries, and entries without a DateTime changedUtc sort last as MinValue.
 /// </summary>
 private static IReadOnlyList<ProjectAiTestPlanVisibleObject> ChangeObjects(ProjectKnowledgeDataSet data)=>data.Items.Where(item=>string.Equals(Text(item,"statusCode"),"Active",StringComparison.Ordinal)).OrderByDescending(item=>Date(item,"changedUtc")).Take(10).Select(item=>new ProjectAiTestPlanVisibleObject(ProjectAiTestPlanEvidenceKind.ChangeManifest,Text(item,"id"),Text(item,"title"))).ToArray();
 /// <summary>
 /// A missing key converts to 0 or false, but a non-numeric or non-boolean string makes Convert
 /// throw.
 /// </summary>
 private static int Int(ProjectKnowledgeItem item,string key)=>Convert.ToInt32(item.Values.GetValueOrDefault(key),CultureInfo.InvariantCulture);private static bool Bool(ProjectKnowledgeItem item,string key)=>Convert.ToBoolean(item.Values.GetValueOrDefault(key),CultureInfo.InvariantCulture);private static DateTime Date(ProjectKnowledgeItem item,string key)=>item.Values.GetValueOrDefault(key) is DateTime value?value:DateTime.MinValue;
 /// <summary>
 /// Returns the first key's value that is not blank, trimmed. For example, a blank visualPath and a
 /// title of " Login " give "Login". If no key has a value, it returns an empty string.
 /// </summary>
 private static string Text(ProjectKnowledgeItem item,params string[] keys)=>keys.Select(key=>Convert.ToString(item.Values.GetValueOrDefault(key),CultureInfo.CurrentCulture)).FirstOrDefault(value=>!string.IsNullOrWhiteSpace(value))?.Trim()??string.Empty;
}
