/*
 * Provides a List-based collection of database objects that sorts itself when built from a
 * sequence of comparable items, plus helpers that project the items into ID, ID-string or
 * runtime-type arrays in list order.
 */
#region Using directives

using System.Collections.Generic;
using System;
using Ralvenor.VoyagerLibrary.Common.Comparer;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.DatabaseObjects;
using Ralvenor.VoyagerLibrary.Common.DataSource;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.Versioning;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using System.Globalization;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.Base
{
	#region class DBObjectCollection<>

	[Serializable]
    public abstract class
        DBObjectCollectionBase<T> : List<T>
		where T : DBObjectBase
	{
        protected DBObjectCollectionBase()
		{
		}

        /// <summary>
        /// A null sequence gives an empty collection. The sort is chosen by testing only the first
        /// element for IComparable or IComparable&lt;T&gt;.
        /// </summary>
        protected DBObjectCollectionBase(IEnumerable<T> collection)
		{
			if (collection != null)
			{
				base.AddRange(collection);
				if (base.Count > 1)
				{
					if (base[0] is IComparable || base[0] is IComparable<T>)
					{
						this.Sort();
					}
				}
			}
		}
		
		/// <summary>
		/// True once any item is not null or empty according to DBObjectBase.IsNullOrEmpty. An
		/// empty list gives false.
		/// </summary>
		public bool ContainsNonNullElements
		{
			get
			{
				foreach (T item in this)
				{
					if (!DBObjectBase.IsNullOrEmpty(item))
					{
						return true;
					}
				}
				
				return false;
			}
		}

		public int[] ToIDArray()
		{
            List<int> result = new List<int>();
			
			foreach (T item in this)
			{
				result.Add(item.ID);
			}
			
			return result.ToArray();
		}

		public System.Type[] ToTypeArray()
		{
            List<Type> result = new List<Type>();
			
			foreach (T item in this)
			{
				result.Add(item.GetType());
			}
			
			return result.ToArray();
		}

		/// <summary>
		/// Uses the invariant culture, so the strings do not depend on the current locale.
		/// </summary>
		public string[] ToIDArrayOfString()
		{
			List<string> result = new List<string>();
			
			foreach (T item in this)
			{
				result.Add(item.ID.ToString(CultureInfo.InvariantCulture));
			}
			
			return result.ToArray();
		}
    }
	#endregion
}
