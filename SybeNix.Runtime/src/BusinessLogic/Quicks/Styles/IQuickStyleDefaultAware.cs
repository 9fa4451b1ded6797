/*
 * Holds a default quick style for new test cases on a node in a parent-and-children tree, together
 * with a read-only effective value and a store call.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    public interface IQuickStyleDefaultAware
    {
        QuickStyle DefaultQuickStyleForNewTestCases { get; set; }
        QuickStyle EffectiveDefaultQuickStyleForNewTestCases { get; }

        IQuickStyleDefaultAware Parent { get; }
        IQuickStyleDefaultAware[] Children { get; }

        void StoreDefaultQuickStyleForNewTestCases();
    }
}
