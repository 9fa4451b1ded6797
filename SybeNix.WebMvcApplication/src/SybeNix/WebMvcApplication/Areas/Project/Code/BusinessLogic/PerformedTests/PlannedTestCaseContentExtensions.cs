using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// What a planned test case holds besides its variants, as the synchronization impact counts it.
/// </summary>
internal static class PlannedTestCaseContentExtensions
{
	extension(PlannedTestCase item)
	{
		public AttributeCollection Attributes => item.Project.AttributeManager.GetAttributesForObject(item);

		/// <summary>
		/// Planned test cases are no permittable objects; they carry no permissions of their own.
		/// </summary>
		public ObjectPermissionCollection? Permissions => null;
	}
}
