/*
 * Plain data carrier for one precalculated report value. PrecalculationManager.AddByCriteria
 * copies each property into a new database row.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation
{
	public class PrecalculatedValueLight
	{
		public PrecalculatedValueLight()
		{
			// The date defaults to local construction time. ValueDateTime keeps DateTime.MinValue
			// unless set, which AddByCriteria stores as NULL.
			Date = DateTime.Now;
		}

		public string HierarchyIDs { get; set; }
		public string ParentHierarchyIDs { get; set; }
		public int RefersToObjectID { get; set; }
		public string RefersToObjectType { get; set; }

		public string Name { get; set; }
		public string UserReadableName { get; set; }
		public string Key1 { get; set; }
		public string Key2 { get; set; }
		public string Key3 { get; set; }
		public string Category { get; set; }
		public string Type { get; set; }
		public DateTime Date { get; set; }

		public string Value { get; set; }
		public string ValueMemo { get; set; }
		public int ValueInteger { get; set; }
		public decimal ValueDecimal { get; set; }
		public DateTime ValueDateTime { get; set; }
	}
}
