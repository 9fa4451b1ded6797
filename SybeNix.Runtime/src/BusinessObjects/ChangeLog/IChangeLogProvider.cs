using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.ChangeLog
{
	/// <summary>
	/// Interface for objects that provide change log information.
	/// </summary>
	public interface IChangeLogProvider
	{
		/// <summary>
		/// ID in the table.
		/// </summary>
		int TableID { get; }

		/// <summary>
		/// Name of the table.
		/// </summary>
		string TableName { get; }

		/// <summary>
		/// Link to the project.
		/// </summary>
		Project Project { get; }
	}
}
