using System;

namespace SybeNix.BuiltInReportsLibrary.Helper
{
   /// <summary>
   /// Registration entry for one classic report: the tree element type that lists it, its menu name
   /// and the report class the viewer creates.
   /// </summary>
   public sealed class BuiltInReportInfo
   {
      public string ForTreeElementType { get; set; }
      public string Name { get; set; }
      public Type ReportType { get; set; }
   }
}
