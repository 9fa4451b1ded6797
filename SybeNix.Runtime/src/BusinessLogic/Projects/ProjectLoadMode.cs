/*
 * Two load modes; Normal is 0 and so the default value.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects;

public enum ProjectLoadMode
{
    Normal,

    Quick
}
