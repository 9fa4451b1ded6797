/*
 * Kinds of test container as bit flags, combinable with bitwise OR.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
	[Flags]
	public enum TestContainerTypes // values are bitwise flags
	{
		None = 0,
		Normal = 1,
		Archive = 2,
		Package = 4,
		/// <summary>
		/// 1 + 2 + 4 = 7, so All has every kind bit set.
		/// </summary>
		All = Normal + Archive + Package
	}
}
