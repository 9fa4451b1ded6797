/*
 * Declares ProjectLight, a subclass of ProjectBase with no members of its own.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects;
    
public class ProjectLight : ProjectBase
{
}
