/*
 * Deep or shallow checking of child objects, with Deep as the zero default.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
    public enum ChildCheckMode
    {
        Deep,
        Shallow
    }
}
