using Microsoft.Extensions.Caching.Memory;
using RuntimeWebMain.AI.FailureAnalysis;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI.BlindSpots;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
{
}
