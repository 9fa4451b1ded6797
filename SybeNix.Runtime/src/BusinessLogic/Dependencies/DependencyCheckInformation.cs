/*
 * Describes one dependency check: the item, its operation mode, extra flags and the check phase. A
 * new instance starts with Unknown modes and no flags, which the hierarchy and invalidation
 * checkers reject.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies;

public class DependencyCheckInformation
{
	public DependencyCheckInformation()
	{
		OperationMode = DependencyOperationMode.Unknown;
		CheckMode = DependencyCheckMode.Unknown;
		AdditionalOperationMode = AdditionalDependencyOperationMode.None;
	}

	public DBObjectBase Item { get; set; }

	public DependencyOperationMode OperationMode { get; set; }

	public AdditionalDependencyOperationMode AdditionalOperationMode { get; set; }

	public DependencyCheckMode CheckMode { get; set; }
}
