/*
 * Stores the destination first if it is empty, then has the source project's attribute manager
 * copy the attributes into it; the destination must implement IAttributeAware, otherwise the cast
 * throws.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public static class AttributeCloneController
    {
        public static void CopyAttributesFrom(DBObjectBase dbObjectBase, Project destinationProject, IAttributeAware source)
        {
            dbObjectBase.StoreIfEmpty(null);
            source.Project.AttributeManager.CopyAttributesFromTo(destinationProject, source, (IAttributeAware)dbObjectBase);
        }
    }
}
