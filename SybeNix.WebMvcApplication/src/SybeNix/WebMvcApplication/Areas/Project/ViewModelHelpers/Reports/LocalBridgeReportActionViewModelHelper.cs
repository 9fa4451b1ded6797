/*
 * Builds the local-bridge report actions for one reporting context. One values object is created
 * from the project, context and user, then one view model is made per action file that the file
 * provider returns for the project and the lowercased category. Every view model references that
 * same values object.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reports
{
  using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
  using System.Collections.Generic;
  using System.Linq;

  using SybeNix.Runtime.Code.BusinessLogic.Projects;
  using SybeNix.Runtime.Code.BusinessLogic.Reporting;
  using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
  using SybeNix.RuntimeClientServerShared.ExternalTools;
  using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
  using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

  internal static class LocalBridgeReportActionViewModelHelper
  {
    public static IReadOnlyList<LocalBridgeReportActionViewModel> Create
    (
      Project project,
      User user,
      string category,
      IReportingResultContainerAware context)
    {
      // A null NameIntelli is passed as an empty string.
      var values = LocalBridgeReportActionValues.Create
      (
        project.UniqueIDAsString,
        context.ProjectName,
        category,
        context.ElementID,
        context.ElementName,
        context.CumulatedResultName,
        user.ID,
        user.NameIntelli ?? string.Empty);

      // The provider receives the category in lowercase, while the values object keeps the
      // caller's casing.
      return LocalBridgeReportActionFileProvider.GetFiles(project, category.ToLowerInvariant())
        .Select
        (
          (action) => new LocalBridgeReportActionViewModel
          {
            Title = action.Title,
            ActionId = action.ActionId,
            Values = values
          }
        )
        .ToArray();
    }
  }
}
