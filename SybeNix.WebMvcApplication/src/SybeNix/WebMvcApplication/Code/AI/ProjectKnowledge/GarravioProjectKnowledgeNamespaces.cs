/*
 * Declares a set of empty namespaces, which add no types but let using directives that name them
 * compile, and one extension block that gives every User a CurrentUser property.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

// Namespaces that GarravioProjectKnowledgeDataSource.FailureReadingsUsersAndConfiguration.cs and .Items.cs import; the session one
// holds the current user it reads for.
namespace RuntimeWebMain.AI.AgentRuntime { }
namespace RuntimeWebMain.AI.Resilience { }
namespace RuntimeWebMain.AI.Traceability { }
namespace SybeNix.Runtime.Code.BusinessLogic.AIIntelligence.Projects.CreatedKnowledge { }
namespace SybeNix.Runtime.Code.BusinessLogic.AIIntelligence.TestCases.Sequences { }
namespace SybeNix.Runtime.Code.BusinessLogic.Templates.TestSpecification { }
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.RoleAssignments { }
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestCases { }
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPasses { }
namespace SybeNix.Runtime.Code.BusinessLogic.Traceability { }
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.General { }
namespace SybeNix.WebMvcApplication.Code.AI.FailureAnalysis { }
namespace SybeNix.WebMvcApplication.Code.AI.ReleaseRisk { }
namespace SybeNix.WebMvcApplication.Code.AI.Traceability { }
namespace SybeNix.WebMvcApplication.Code.MvcRelated.Base { }
namespace SybeNix.Areas.Project.Code.BusinessLogic.Http { }
namespace SybeNix.WebMvcApplication.Code.BugTrackers { }
namespace SybeNix.WebMvcApplication.Code.Web { }

namespace SybeNix.WebMvcApplication.Code.Web.Session
{
    public static class SessionUserExtensions
    {
        /// <summary>
        /// This is a C# 14 extension block. CurrentUser returns its receiver unchanged, so
        /// user.CurrentUser is the same reference as user. Because the member is static underneath
        /// and reads nothing from the receiver, a null user yields null instead of throwing.
        /// </summary>
        extension(User user)
        {
            /// <summary>The current user of a reading: the user it is given.</summary>
            public User CurrentUser => user;
        }
    }
}
