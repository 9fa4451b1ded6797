/*
 * Generic base for tree-list items that each wrap one database object of type TD. The
 * self-referencing T parameter lets the static GetItem and GetItems factories return the concrete
 * subclass rather than the base. Each item holds only its wrapped object in Item, and ID reads
 * through to it.
 */
using System.Collections.Generic;
using System.Web;
using System.Linq;
using SybeNix.WebMain.Code.Base;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeItems.Base
{
    public abstract class TreeListItemBase<T, TD> where T : TreeListItemBase<T, TD>, new() where TD : DBObjectBase
    {
        #region Properties

        /// <summary>
        /// Null when the current handler is not a SybeNixPageBase; it also needs an active
        /// HttpContext.
        /// </summary>
        protected static SybeNixPageBase Page
        {
            get { return HttpContext.Current.Handler as SybeNixPageBase; }
        }

        /// <summary>
        /// Throws NullReferenceException if Item has not been set.
        /// </summary>
        public int ID { get { return Item.ID; } }

        public TD Item { get; set; }

        #endregion

        #region Methods

        public static T GetItem(TD item)
        {
            var l_oMyItem = new T();
            l_oMyItem.Item = item;
            return l_oMyItem;
        }

        public static T[] GetItems(TD[] items)
        {
            List<T> l_lList = new List<T>();
            // A null or empty input array yields an empty array, not null.
            if (items != null && items.Length > 0)
            {
                // Each element, a null one included, goes through GetItem, so a null entry becomes
                // an item whose Item is null.
                l_lList.AddRange(items.Select(GetItem));
            }

            return l_lList.ToArray();
        }

        #endregion
    }
}
