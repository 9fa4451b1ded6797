/*
 * The three kinds of tree a hierarchy item can belong to.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Hierarchy
{
    public enum HierarchyRootType
    {
        TestCaseLibrary,
        TestPlanSection,
        Requirements
    }
}
