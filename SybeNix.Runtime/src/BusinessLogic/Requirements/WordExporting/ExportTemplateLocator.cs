/*
 * Finds the Word template used for requirement export, preferring a template in the project's own
 * resources over one in the host's shared resources folder.
 */
using System.IO;
using System.Linq;
using ZetaShortPaths;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting
{
   internal static class ExportTemplateLocator
   {
      public static string? LocateExportWordTemplate(RuntimeAppBaseHost host, Project project)
      {
         // The order of the entries sets the priority: the project folder comes before the host
         // folder, and within each folder .dotx comes before .dot.
         string?[] candidates =
         [
            ZspPathHelper.Combine(project.LocalResourcesFolderPath.FullName,  "ReqRoot", "export-template.dotx"),
            ZspPathHelper.Combine(project.LocalResourcesFolderPath.FullName,  "ReqRoot", "export-template.dot"),
            ZspPathHelper.Combine(host.FolderStorageManager.ResourcesFolder.FullName, "ReqRoot", "export-template.dotx"),
            ZspPathHelper.Combine(host.FolderStorageManager.ResourcesFolder.FullName, "ReqRoot", "export-template.dot")
         ];

         // Returns the first path that exists on disk, or null when none of the four exists.
         return candidates.FirstOrDefault(File.Exists);
      }
   }
}
