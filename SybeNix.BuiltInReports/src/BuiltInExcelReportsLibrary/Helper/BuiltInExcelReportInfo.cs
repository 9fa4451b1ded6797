/*
 * Describes one built-in report: the tree element type it is offered for, its name and visibility,
 * the class to instantiate, and optional hooks run before generation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SybeNix.BuiltInExcelReportsLibrary.ExcelReports.Base;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.BuiltInExcelReportsLibrary.Helper
{
   public sealed class BuiltInExcelReportInfo
   {
      public string ForTreeElementType { get; set; }
      public string Name { get; set; }
      public bool IsVisible { get; set; }

      public Type ReportType { get; set; }
      /// <summary>
      /// Returning false cancels generation.
      /// </summary>
      public Func<DBObjectBase, IWin32Window, ExcelReportBase, Project, User, IDictionary<string, string>, bool>? ShowAdditionalBeforeDialog { get; set; }
      public Action<DBObjectBase, ExcelReportBase, Project, User, IDictionary<string, string>>? GenerateAndAssignDataSource { get; set; }
   }
}
