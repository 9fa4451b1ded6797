/*
 * A list of ObjectPermission items; only the constructor taking a sequence reorders them.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
	/// <summary>
	///Liste von <see cref="ObjectPermission"/>s.
	/// </summary>
	public class ObjectPermissionCollection : DBObjectCollectionBase<ObjectPermission>
	{
		public ObjectPermissionCollection()
			: base()
		{
		}

		public ObjectPermissionCollection(IEnumerable<ObjectPermission> collection)
			: base(collection, true)
		{
			// Orders by ascending ID, so IDs 7, 2, 5 become 2, 5, 7.
			this.Sort((a, b) => a.ID.CompareTo(b.ID));
		}
	}
}
