/*
 * Immutable records for AI test-plan persistence: a package identified by id, hash and title, and
 * a project release context paired with a draft test-plan proposal.
 */
using RuntimeWebMain.AI.TestPlanning;
using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Code.AI.TestPlanning;

public sealed record ProjectAiTestPlanVisiblePackage(
    int Id,
    int Hash,
    string Title);

public sealed record ProjectAiTestPlanMaterializedReleaseContext(
    ProjectReleaseContext Context,
    ProjectAiTestPlanDraftProposal Proposal);
