/*
 * Decides whether a test environment is allowed by a provider's list of names, and enforces that
 * list only when the project permits disabling environments.
 */
using System;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments {
	/// <seealso cref="T:SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments.IAllowedEnvironmentsProvider"/>
	/// <seealso cref="P:SybeNix.Runtime.Code.BusinessObjects.Projects.ProjectSettings.AllowDisablingTestEnvironments"/>
	internal static class AllowedTestEnvironmentHelper {
		/// <summary>
		/// <paramref name="environment"/> or <paramref name="provider"/> may be null.
		/// </summary>
		public static bool IsAllowedEnvironment(TestEnvironment environment, IAllowedEnvironmentsProvider provider) {
			// A null environment, a null provider or the setting being off each mean the
			// environment is allowed.
			if (environment == null || provider == null || !environment.Project.Settings.AllowDisablingTestEnvironments) {
				return true;
			}
			string[] allowedEnvironmentNames = provider.AllowedEnvironmentNames;
			string environmentName = environment.Name.Trim();
			// Names are trimmed and compared case-insensitively, so " Staging " matches "staging".
			// An empty list allows nothing.
			return allowedEnvironmentNames.Any(n => String.Compare(environmentName, n.Trim(), StringComparison.InvariantCultureIgnoreCase) == 0);
		}
	}

}
