/*
 * A collection of predefined test environments that can be created empty or filled from an
 * existing sequence through the base collection.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;

public class PredefinedTestEnvironmentCollection : DBObjectCollectionBase<PredefinedTestEnvironment>
{
	#region Constructors
	public PredefinedTestEnvironmentCollection()
	{
	}

	public PredefinedTestEnvironmentCollection(IEnumerable<PredefinedTestEnvironment> collection)
		: base(collection, true)
	{
	}
	#endregion
}
