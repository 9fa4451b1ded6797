using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.Permissions
	{
	/// <summary>
	/// Represents a collection of <see cref="ObjectPermission"/> objects
	/// </summary>
	public class ObjectPermissionCollection : DBObjectCollectionBase<ObjectPermission>
		{
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectPermissionCollection"/> class
		/// </summary>
		public ObjectPermissionCollection()
			{
			}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectPermissionCollection"/> class
		/// </summary>
		public ObjectPermissionCollection(IEnumerable<ObjectPermission> collection)
			: base(collection)
			{
			// Sort collection:
			Sort(delegate(ObjectPermission a, ObjectPermission b)
					{
					// Permissions come back ordered by ascending ID, so the walk in
					// GetCumulatedEffectivePermissionsForObject visits them in the same order on
					// every call.
					return a.ID.CompareTo(b.ID);
					});
			}
		}
	}
