using Microsoft.Extensions.Caching.Memory;
using RuntimeWebMain.AI.Traceability;
using SybeNix.Runtime.Code.BusinessLogic.Traceability;
using RuntimeWebMain.AI.FailureAnalysis;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.AIIntelligence.TestCases.Sequences;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.AIIntelligence.Projects.CreatedKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Templates.TestSpecification;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.RoleAssignments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPasses;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.General;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Code.AI.FailureAnalysis;
using SybeNix.WebMvcApplication.Code.AI.ReleaseRisk;
using SybeNix.WebMvcApplication.Code.AI.Traceability;
using SybeNix.WebMvcApplication.Code.MvcRelated.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI.BlindSpots;
using RuntimeWebMain.AI.Resilience;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
{
}
