/*
 * Prepares a preview for synchronizing a test plan template's planned test cases from the library.
 * The request is read from the arguments and checked by PlannedSynchronizationService.Prepare. A
 * non-success code, or a missing plan or impact, goes to ThrowForPlannedSynchronizationCode.
 * Otherwise the preview, the normalized arguments and a fingerprint of the preparation are stored
 * for a later explicit commit.
 */
using System;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using RuntimeWebMain.AI.Actions;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

using Newtonsoft.Json.Linq;

public sealed partial class AiProjectActionService {
  private AiActionPreviewHandle PreparePlannedTestCaseSynchronization(Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
    var request=ReadPlannedSynchronizationRequest(arguments);
    var preparation=PlannedSynchronizationService.Prepare(project, user, request);
    // A Success code alone is not enough: the plan and impact must both be present before they are
    // used below.
    if(preparation.Code!=PlannedTestCaseSynchronizationCode.Success || preparation.Plan is null ||
       preparation.Impact is null) {
      ThrowForPlannedSynchronizationCode(preparation.Code);
    }
    var plan=preparation.Plan;
    var impact=preparation.Impact;
    // affectedObjectCount adds the template and test-run case counts but not the run count, so 3
    // template cases and 12 run cases give 15. executionSemantics tells the consumer that the
    // commit revalidates, overwrites planned content, keeps test results and may stop partway on a
    // runtime failure.
    var preview=new JObject {
      ["summary"]=AiActionLocalization.PreviewSynchronizePlannedTestCases(
        plan.TitleIntelligent,
        impact.TemplateCaseCount,
        impact.TestRunCaseCount,
        impact.TestRunCount),
      ["operation"]="synchronize-from-library",
      ["entityType"]=PlannedTestCaseEntityType,
      ["itemId"]=plan.ID,
      ["itemKind"]="test-plan-template",
      ["title"]=plan.TitleIntelligent,
      ["syncKind"]=request.Kind.DeclaredName(),
      ["selectedSourceCount"]=preparation.SelectedCandidates.Count,
      ["impact"]=ImpactJson(impact),
      ["affectedObjectCount"]=impact.TemplateCaseCount+impact.TestRunCaseCount,
      ["executionSemantics"]="revalidate-before-commit; overwrite-local-planned-content; preserve-test-results; legacy-domain-synchronization-may-be-partial-on-runtime-failure",
      ["riskClass"]=AiActionRiskClass.DomainCommit.ToString(),
      ["requiresExplicitCommit"]=true
    };
    return _previewStore.Prepare(new(
      actor,
      "project.planned-test-case.synchronize-from-library",
      key,
      PlannedSynchronizationArguments(request),
      PlannedSynchronizationFingerprint(preparation),
      preview,
      PreviewLifetime));
  }
}
