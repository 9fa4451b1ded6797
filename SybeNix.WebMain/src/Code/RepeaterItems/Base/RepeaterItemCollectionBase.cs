/*
 * Typed list base for repeater items that wrap database objects. It can start empty or from given
 * items, and it reports the wrapped objects' IDs as ints or invariant strings. Static helpers wrap
 * raw objects in new items, in input order.
 */
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using System.Globalization;

namespace SybeNix.WebMain.Code.RepeaterItems.Base
{
    public abstract class RepeaterItemCollectionBase<T, TD> : List<T> where T : RepeaterItemBase<T, TD>, new() where TD : DBObjectBase
    {
        protected RepeaterItemCollectionBase() { }

        protected RepeaterItemCollectionBase(IEnumerable<T> collection)
        {
            if (collection != null)
            {
                AddRange(collection);

                // Sorting is tried only for two or more items.
                if (Count > 1)
                {
                    // Only the first element is checked. Sort uses the default comparer, so
                    // elements that cannot be compared make it throw InvalidOperationException.
                    if (this[0] is System.IComparable || this[0] is System.IComparable<TD>)
                    {
                        Sort();
                    }
                }
            }
        }

        public int[] ToIDArray()
        {
            return this.Select(t => t.ID).ToArray();
        }

        public string[] ToIDArrayOfString()
        {
            return this.Select(t => t.ID.ToString(CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// A null array gives an empty array. An array argument binds to this overload rather than
        /// the IEnumerable one, because it is more specific.
        /// </summary>
        public static T[] GetItemsFromArray(TD[] items)
        {
            var t = new List<T>();

            if (items != null)
            {
                t.AddRange(items.Select(item =>
                {
                    var c = new T();
                    c.Item = item;
                    return c;
                }));
            }

            return t.ToArray();
        }


        /// <summary>
        /// A null input gives an empty list, returned as IEnumerable rather than an array.
        /// </summary>
        public static IEnumerable<T> GetItemsFromArray(IEnumerable<TD> items)
        {
            var t = new List<T>();

            if (items != null)
            {
                t.AddRange(items.Select(item =>
                {
                    var c = new T();
                    c.Item = item;
                    return c;
                }));
            }

            return t;
        }

    }
}
