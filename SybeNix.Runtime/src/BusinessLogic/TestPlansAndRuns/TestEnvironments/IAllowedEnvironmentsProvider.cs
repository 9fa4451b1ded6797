namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
	/// <summary>
	/// Interface to be implemented by classes that might take the TestEnvironment.AllowedEnvironmentIDs property.
	/// </summary>
	public interface IAllowedEnvironmentsProvider
	{
		/// <summary>
		/// Wheather this object should allow for all TestEnvironments in its TestExecuting or not.
		/// </summary>
		bool AllowAll { get; set; }

		/// <summary>
		/// The names of all TestEnvironments that are allowed for TestExecuting for the implementing object.
		/// </summary>
		string[] AllowedEnvironmentNames { get; set; }

		/// <summary>
		/// Invokes RevertAllowedEnvironmentSettingsToParent on all implementing child/sub objects.
		/// </summary>
		void RevertAllowedEnvironmentSettingsToParent();
	}
}
