using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

// Namespaces that GarravioProjectKnowledgeDataSource.7.cs imports; the session one holds the
// current user it reads for.
namespace RuntimeWebMain.AI.AgentRuntime { }
namespace SybeNix.Areas.Project.Code.BusinessLogic.Http { }
namespace SybeNix.WebMvcApplication.Code.BugTrackers { }
namespace SybeNix.WebMvcApplication.Code.Web { }

namespace SybeNix.WebMvcApplication.Code.Web.Session
{
    public static class SessionUserExtensions
    {
        extension(User user)
        {
            /// <summary>The current user of a reading: the user it is given.</summary>
            public User CurrentUser => user;
        }
    }
}
