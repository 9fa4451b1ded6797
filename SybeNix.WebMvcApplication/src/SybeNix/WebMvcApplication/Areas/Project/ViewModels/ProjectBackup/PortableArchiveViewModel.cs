using System;

using SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup
{
   /// <summary>
   /// Gets the data required to display the portable archive management page, including available runs and the current
   /// import status.
   /// </summary>
   /// <param name="Runs">An array of runs.</param>
   /// <param name="IsEmptyImportTarget">A Boolean indicating whether the specified project is an empty import target.</param>
   /// <param name="Receipt">The receipt of the most recently imported portable archive.
   /// If <c>null</c>, no archive import has been recorded.</param>
   /// <param name="Error">An error.</param>
   public sealed record PortableArchiveViewModel(PortableArchiveRunOption[] Runs, Boolean IsEmptyImportTarget, PortableArchiveReceipt Receipt, String Error);

   /// <summary>
   /// Represents an option for a portable archive run, including its unique identifier and corresponding title.
   /// </summary>
   /// <param name="Id">The unique identifier for the portable archive run.</param>
   /// <param name="Title">The range label for this run.</param>
   public sealed record PortableArchiveRunOption(Int32 Id, String Title);
}
