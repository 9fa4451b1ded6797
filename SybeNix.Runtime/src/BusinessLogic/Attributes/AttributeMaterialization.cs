/*
 * Two choices for attributes: expand them or leave them as they are.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public enum AttributeMaterialization
    {
        Expand,

        Leave
    }
}
