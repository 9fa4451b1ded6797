using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments
{
	/// <summary>
	/// Represents a strongly typed collection of TestEnvironment objects.
	/// </summary>
	public class TestEnvironmentCollection : DBObjectCollectionBase<TestEnvironment>
	{
		public TestEnvironmentCollection()
		{
		}

		/// <summary>
		/// Wraps an existing sequence of environments, as built from the loaded rows in the
		/// manager's query methods.
		/// </summary>
		public TestEnvironmentCollection(IEnumerable<TestEnvironment> collection)
			: base(collection)
		{
		}
	}
}
