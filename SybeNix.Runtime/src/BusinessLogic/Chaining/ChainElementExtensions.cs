/*
 * Forwards four ChainingManager static calls as extension methods on IChainElement, so the element
 * becomes the receiver instead of the first argument. Each method passes its arguments straight
 * through, defaults included, and adds no logic of its own.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Chaining
{
    /// <summary>
    /// The chaining manager's static calls, as members of the chained element.
    /// </summary>
    public static class ChainElementExtensions
    {
        public static string[] GetChainUniqueIDs(this IChainElement obj) => ChainingManager.GetChainUniqueIDs(obj);

        public static void SetChainUniqueIDs(this IChainElement obj, params string[] value) => ChainingManager.SetChainUniqueIDs(obj, value);

        /// <summary>
        /// If the caller leaves out either flag, it is passed on as true.
        /// </summary>
        public static IChainElement[] GetChainedItems(this IChainElement chainElement, bool distinct = true, bool onlyWithPath = true) =>
            ChainingManager.GetChainedItems(chainElement, distinct, onlyWithPath);

        public static void RemoveElementFromChainUniqueID(this IChainElement refElement, IChainElement remElement, User actor = null) =>
            ChainingManager.RemoveElementFromChainUniqueID(refElement, remElement, actor);
    }
}
