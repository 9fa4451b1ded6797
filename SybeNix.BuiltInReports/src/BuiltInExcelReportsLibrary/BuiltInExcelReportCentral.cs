/*
 * Keeps a registry of built-in report descriptors and turns a report type into an Excel file. The
 * constructor lets the test-case-coverage data-source generator and every plug-in implementing
 * IExcelReportingConnect receive this instance, and descriptors arrive through Add into All.
 * GetAllReportsFor filters that registry for one tree element type, and only while the
 * enableBuiltInExcelReports setting is on. GenerateExcelFile creates the report object, runs the
 * descriptor's optional pre-dialog and data-source hooks, then lets the report write the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZetaShortPaths;
using SybeNix.BuiltInExcelReportsLibrary.ExcelReports.Base;
using SybeNix.BuiltInExcelReportsLibrary.ExcelReports.TestUnit.TestCaseCoverage;
using SybeNix.BuiltInExcelReportsLibrary.Helper;
using SybeNix.PlugInConnector.Specific.Reporting;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Config;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.BuiltInExcelReportsLibrary
{
   public sealed class BuiltInExcelReportCentral : IExcelReportCentral
   {
      public BuiltInExcelReportCentral(RuntimeAppBaseHost host)
      {
         // Project is assigned before any Init call receives this instance, and construction fails
         // outright when the host has no current project.
         Project = host.CurrentProject ?? throw new Exception("Project not present.");
         TestUnit_TestCaseCoverage_ExcelReportDataSourceGenerator.Init(this);
         host.PlugInManager.AllPlugInModules.OfType<IExcelReportingConnect>().ToList().ForEach(plugin => plugin.Init(this));
      }

      internal List<BuiltInExcelReportInfo> All { get; } = new();

      /// <summary>
      /// The setting is read on every access, with true passed to ToBoolean as the fallback value.
      /// </summary>
      private static bool EnableBuiltInReports => ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["enableBuiltInExcelReports"], true);

      public Project Project { get; }

      /// <summary>
      /// When the setting is off, this returns an empty array no matter how many descriptors are
      /// registered.
      /// </summary>
      public BuiltInExcelReportInfo[] GetAllReportsFor(string forTreeElementType)
         => All.Where(a => EnableBuiltInReports && a.ForTreeElementType.EqualsNoCase(forTreeElementType) && a.IsVisible).ToArray();

      /// <summary>
      /// Returns null when the pre-dialog returns false. A report type with no registered
      /// descriptor is still created and returned, but no data source is assigned.
      /// </summary>
      private ExcelReportBase? GetReportByUnique(DBObjectBase item, IWin32Window parent, Type reportType, Project project, User user,
            IDictionary<string, string> parameters)
      {
         // Activator.CreateInstance(Type) needs a parameterless constructor, and the cast throws
         // if the type does not derive from ExcelReportBase.
         var report = (ExcelReportBase)Activator.CreateInstance(reportType);
         if (report == null)
            return null;

         var info = getBuiltInInfoFor(reportType);
         if (info?.ShowAdditionalBeforeDialog != null && !info.ShowAdditionalBeforeDialog(item, parent, report, project, user, parameters))
            return null;

         info?.GenerateAndAssignDataSource?.Invoke(item, report, project, user, parameters);
         return report;
      }

      /// <summary>
      /// If one report type is registered twice, the first registration wins.
      /// </summary>
      private BuiltInExcelReportInfo? getBuiltInInfoFor(Type reportType)
         => All.FirstOrDefault(a => a.ReportType == reportType);

      /// <summary>
      /// No duplicate check is made, and any object other than a BuiltInExcelReportInfo throws on
      /// the cast.
      /// </summary>
      public void Add(object info)
         => All.Add((BuiltInExcelReportInfo)info);

      public FileInfo? GenerateExcelFile(DBObjectBase item, IWin32Window parent, Type reportType, Project project, User user,
            IDictionary<string, string> parameters, Cancelable cancelable)
      {
         var report = GetReportByUnique(item, parent, reportType, project, user, parameters);
         // A null report short-circuits to a null result, which is what a declined pre-dialog
         // yields.
         return report?.GenerateExcelFile(item, project, user, cancelable);
      }
   }
}
