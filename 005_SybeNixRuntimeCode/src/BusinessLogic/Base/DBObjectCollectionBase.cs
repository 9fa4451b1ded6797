using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.Base;

public abstract class DBObjectCollectionBase<T> : List<T> where T : DBObjectBase
{
	protected DBObjectCollectionBase()
	{
	}

	/// <summary>
	/// Sorts only if the first element is comparable, assuming the same holds for all; a null first
	/// element prevents sorting.
	/// </summary>
	protected DBObjectCollectionBase(IEnumerable<T> collection, bool autoSort = true)
	{
		if (collection != null)
		{
			this.AddRange(collection);
			if (autoSort && Count > 1 && (base[0] is System.IComparable || base[0] is System.IComparable<T>))
			{
				Sort();
			}
		}
	}

    public bool ContainsNonNullElements => this.Any(o => !DBObjectBase.IsNullOrEmpty(o));

    /// <summary>
    /// Null entries are skipped, so the result can be shorter than Count.
    /// </summary>
    public int[] ToIDArray()
	{
		return this.Where(t => t != null).Select(t => t.ID).ToArray();
	}
	public System.Type[] ToTypeArray()
	{
		return this.Where(t => t != null).Select(t => t.GetType()).ToArray();
	}
	public string[] ToIDArrayOfString()
	{
		return this.Where(t => t != null).Select(t => t.ID.ToString(CultureInfo.InvariantCulture)).ToArray();
	}
}
