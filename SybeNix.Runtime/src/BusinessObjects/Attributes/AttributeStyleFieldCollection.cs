/*
 * Holds the fields of an attribute style. Both copying constructors sort by ascending
 * OrderPosition at construction only; the second also records a read-only owning style, which is
 * null for the other constructors.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes {
	public class AttributeStyleFieldCollection: DBObjectCollectionBase<AttributeStyleField> {

		#region Constructors

		public AttributeStyleFieldCollection () { }

		public AttributeStyleFieldCollection (IEnumerable<AttributeStyleField> collection): base (collection) {
			Sort ((a, b) => a.OrderPosition.CompareTo (b.OrderPosition));
		}

		public AttributeStyleFieldCollection (AttributeStyle owner, IEnumerable<AttributeStyleField> collection): base (collection) {
			_owner= owner;
			Sort ((a, b) => a.OrderPosition.CompareTo (b.OrderPosition));
		}

		#endregion

		#region Properties

		private readonly AttributeStyle _owner;
		
		public AttributeStyle Owner {
			get { return _owner; }
		}

		#endregion
	}
}
