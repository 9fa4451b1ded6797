/*
 * What to do with an item: Nothing by default, Store, or Delete.
 */
namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants
{
    public enum ActionToDo
    {
        Nothing,
        Store,
        Delete
    }
}
