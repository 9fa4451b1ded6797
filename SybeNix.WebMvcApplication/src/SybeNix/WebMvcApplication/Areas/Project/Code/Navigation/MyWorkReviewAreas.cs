using RuntimeWebMain.Services;

using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Navigation;

/// <summary>
/// Elements of the old "My Work" tab that are not (yet) real navigation items but must still be recoverable
/// from the navigation sidebar.
/// </summary>
internal readonly record struct MyWorkReviewAreas(bool Reviews, bool TestLibrary, bool Requirements) {
	/// <summary>
	/// Each area needs the view not to be focused and its experimental web area switched on;
	/// requirements also need the project setting and root view permission, and the test library
	/// needs only the root permission.
	/// </summary>
	internal static MyWorkReviewAreas For(SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings project, IAppSettings server, bool focused, bool canViewTestUnitRoot, bool canViewRequirementsRoot) {
		return new MyWorkReviewAreas(
			!focused && project.ReviewSettings.EnableReview && ProjectExperimentalWebAreas.IsEnabled(server, "reviews"),
			!focused && canViewTestUnitRoot && ProjectExperimentalWebAreas.IsEnabled(server, "test-library"),
			!focused && project.RequirementsEnabled && canViewRequirementsRoot && ProjectExperimentalWebAreas.IsEnabled(server, "requirements"));
	}
}
