using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.Base;

public abstract class DBObjectCollectionBase<T> : List<T>, System.Collections.IList, ICollection<T> where T : DBObjectBase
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

	/// <summary>
	/// The given objects in their order, which the collection sorts itself. readOnly: lists and grids bound to it add
	/// and remove no items. setProjectTo, setProjectManager: an item without an owning manager takes that of the
	/// first item that has one, and so the items' project. (Objects, not T: a call with the collection alone takes
	/// the constructor above.)
	/// </summary>
	protected DBObjectCollectionBase(IEnumerable<DBObjectBase> collection, bool readOnly = false, bool setProjectTo = false, bool setProjectManager = false)
		: this(collection?.Cast<T>(), false)
	{
		_readOnly = readOnly;
		DBObjectsManagerBase manager = setProjectTo || setProjectManager ? this.FirstOrDefault(item => item?.OwningManager != null)?.OwningManager : null;
		foreach (T item in this.Where(item => manager != null && item != null && item.OwningManager == null))
			item.OwningManager = manager;
	}

	private readonly bool _readOnly;

	bool System.Collections.IList.IsReadOnly => _readOnly;

	bool ICollection<T>.IsReadOnly => _readOnly;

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
