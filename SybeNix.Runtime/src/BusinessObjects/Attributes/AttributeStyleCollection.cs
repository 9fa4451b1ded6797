/*
 * A list of attribute styles; the copying constructor sorts them by ascending ID, and the empty
 * one starts empty.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes {
	public class AttributeStyleCollection: DBObjectCollectionBase<AttributeStyle> {
		public AttributeStyleCollection () { }
		
		public AttributeStyleCollection (IEnumerable<AttributeStyle> collection): base (collection) {
			Sort ((a, b) => a.ID.CompareTo (b.ID));
		}
	}
}
