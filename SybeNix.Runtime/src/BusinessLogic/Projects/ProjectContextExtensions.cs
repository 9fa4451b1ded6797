/*
 * Returns a new ProjectContext that shares the given context's Host reference and copies nothing
 * else.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public static class ProjectContextExtensions
    {
        public static ProjectContext Clone(this ProjectContext context)
        {
            return new ProjectContext()
            {
                Host = context.Host
            };
        }
    }
}
