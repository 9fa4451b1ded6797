/*
 * Two search scopes; Globally is 0 and so the default.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Search
{
    public enum SearchIn
    {
        Globally,
        CurrentTreeNodeAndChildNodes,
    }
}
