namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments
{
	#region IAllowedEnvironmentsProvider
	/// <summary>
	/// Specifies if an object may provide information about allowed Environments, for example
	/// TestPlanning-Objects.
	/// </summary>
	public interface IAllowedEnvironmentsProvider
	{
		/// <summary>
		/// Names of the allowed environments.
		/// </summary>
		string[] AllowedEnvironmentNames { get;set; }

		/// <summary>
		/// Revert to inheritance.
		/// </summary>
		void RevertAllowedEnvironmentNamesToParent();
	}
	#endregion 
}
