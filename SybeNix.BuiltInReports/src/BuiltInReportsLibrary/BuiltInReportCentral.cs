using System.Collections.Generic;
using System.Linq;
using SybeNix.BuiltInReportsLibrary.Helper;
using SybeNix.PlugInConnector.Specific.Reporting;
using SybeNix.Runtime.Code.AppHost;
using ZetaShortPaths;

namespace SybeNix.BuiltInReportsLibrary
{
   /// <summary>
   /// Registry of the classic (viewer) reports that report plug-ins add; the tree menus list them per
   /// tree element type.
   /// </summary>
   public sealed class BuiltInReportCentral : IReportCentral
   {
      public BuiltInReportCentral(RuntimeAppBaseHost host)
      {
         host.PlugInManager.AllPlugInModules.OfType<IReportingConnect>().ToList().ForEach(plugin => plugin.Init(this));
      }

      private List<BuiltInReportInfo> All { get; } = new();

      public BuiltInReportInfo[] GetAllReportsFor(string forTreeElementType)
         => All.Where(a => a.ForTreeElementType.EqualsNoCase(forTreeElementType)).ToArray();

      /// <summary>
      /// Anything other than a BuiltInReportInfo throws on the cast.
      /// </summary>
      public void Add(object info)
         => All.Add((BuiltInReportInfo)info);
   }
}
