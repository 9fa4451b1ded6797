using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// The stored regression-suite rule revisions of a test plan (JSON), read past the plan's settings
/// cache so that a check under the plan lock sees what is stored now.
/// </summary>
internal static class RegressionSuiteSettings
{
	private const string Key = "RegressionSuiteRevisions.v1";

	public static string? Read(TestPlan plan) => new PersistentDynamicSettings(plan.Project, plan)[Key] as string;

	/// <summary>
	/// Stores what update makes of the stored value; an unchanged value is not written again.
	/// </summary>
	public static void Update(TestPlan plan, Func<string?, string?> update)
	{
		var settings = new PersistentDynamicSettings(plan.Project, plan);
		var raw = settings[Key] as string;
		var updated = update(raw);
		if (!string.Equals(raw, updated, StringComparison.Ordinal))
			settings[Key] = updated;
	}
}
