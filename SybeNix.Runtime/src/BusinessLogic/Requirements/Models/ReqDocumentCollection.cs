/*
 * Typed collection of ReqDocument objects, created empty or filled from a sequence and then
 * sorted.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models {
	public class ReqDocumentCollection : DBObjectCollectionBase<ReqDocument> {
		public ReqDocumentCollection() {
		}

		public ReqDocumentCollection(IEnumerable<ReqDocument> collection) : base(collection, true) {
			// Sorting runs after the base constructor has taken in the supplied items.
			Sort();
		}
	}
}
