/*
 * Typed collection of TestContainer objects built on DBObjectCollectionBase, created empty or
 * filled from any sequence of containers.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers {
	public class TestContainerCollection : DBObjectCollectionBase<TestContainer> {	
	#region Constructors
		public TestContainerCollection() {}
		public TestContainerCollection(IEnumerable<TestContainer> collection) : base(collection) {}	
	#endregion
		
	}
}
