/*
 * A typed collection of test plan objects built on the shared database-object collection base,
 * created either empty or filled from an existing sequence of plans.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.ObjectModel.MD5_Signature;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Common;
using SybeNix.Runtime.Code.XmlSerializer.Tools.XmlSerializerAbstraction;
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans
{
	public class TestPlanCollection : DBObjectCollectionBase<TestPlan>
	{
		public TestPlanCollection()
		{
		}
		public TestPlanCollection(IEnumerable<TestPlan> collection)
			: base(collection)
		{
		}
	}
}
