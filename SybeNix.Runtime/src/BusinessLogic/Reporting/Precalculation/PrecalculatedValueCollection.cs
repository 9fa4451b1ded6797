/*
 * Holds a set of PrecalculatedValue objects and, when built from an existing sequence, sorts them
 * by ascending ID.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation
{
	public class PrecalculatedValueCollection : DBObjectCollectionBase<PrecalculatedValue>
	{
		public PrecalculatedValueCollection()
		{
		}
		public PrecalculatedValueCollection(IEnumerable<PrecalculatedValue> collection)
			: base(collection, true)
		{

			// Sorting here means callers see items in ascending ID order, whatever order the
			// source sequence had.
			Sort((a, b) => a.ID.CompareTo(b.ID));
		}

	}
}
