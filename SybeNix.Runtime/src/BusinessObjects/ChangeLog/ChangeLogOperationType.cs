namespace SybeNix.Runtime.Code.BusinessObjects.ChangeLog
{
	/// <summary>
	/// Types of change log operations.
	/// </summary>
	public enum ChangeLogOperationType
	{
		/// <summary>
		/// Zero, so an unassigned value of this type reads as Unknown.
		/// </summary>
		Unknown = 0,
		Create = 1,
		Update = 2,
		Delete = 3,
		CreateOrUpdate = 4
	}
}
