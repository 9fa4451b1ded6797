using System;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers
{
	/// <summary>
	/// Types of test containers.
	/// </summary>
	[Flags]
	public enum TestContainerTypes
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Normal containers.
		/// </summary>
		Normal = 1,
		
		/// <summary>
		/// Archive containers.
		/// </summary>
		Archive = 2,
		
		/// <summary>
		/// Package containers.
		/// </summary>
		Package = 4,
	
		/// <summary>
		/// All containers.
		/// </summary>
		All = 1 | 2 | 4
	}
}
