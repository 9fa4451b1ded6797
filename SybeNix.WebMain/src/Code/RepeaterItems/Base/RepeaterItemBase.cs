using System.Collections.Generic;
using System.Linq;
using System.Web;
using SybeNix.WebMain.Code.Base;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.WebMain.Code.RepeaterItems.Base
{
    /// <summary>
    /// Base for list rows; T must derive from itself and have a parameterless constructor so the
    /// static factories can create it.
    /// </summary>
    public abstract class RepeaterItemBase<T, TD> where T : RepeaterItemBase<T, TD>, new() where TD : DBObjectBase
    {
        /// <summary>
        /// Null when the current handler is not a SybeNixPageBase.
        /// </summary>
        protected static SybeNixPageBase Page
        {
            get { return HttpContext.Current.Handler as SybeNixPageBase; }
        }

        public int ID
        {
            get { return Item.ID; }
        }

        public TD Item { get; set; }

        protected RepeaterItemBase() { }

        public static T GetItem(TD item)
        {
            var t = new T();
            t.Item = item;
            return t;            
        }

        /// <summary>
        /// Null or empty input gives an empty array, never null.
        /// </summary>
        public static T[] GetItems(TD[] items)
        {
            var t = new List<T>();

            if (items != null && items.Length > 0)
            {
                t.AddRange(items.Select(GetItem));
            }

            return t.ToArray();
        }

        /// <summary>
        /// Unlike the array overload, null input throws here.
        /// </summary>
        /// <summary>
        /// Null input gives an empty array; items are wrapped in input order.
        /// </summary>
        public static T[] GetItemsFromArray(IEnumerable<TD> items)
        {
            return GetItems(items == null ? null : items.ToArray());
        }

        public static T[] GetItems(DBObjectCollectionBase<TD> items)
        {
            return GetItems(items.ToArray());
        }
    }
}
