/*
 * Private nested types used by the test library controller. They carry Excel import settings, the
 * tables read from a workbook and the counts and objects an import produces. They also hold export
 * column definitions and the inputs for HTML template and coverage reports. Each report context is
 * built either from its loaded objects or from an IActionResult alone.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
  public sealed partial class TestLibraryController : ProjectMvcBaseController
  {
    /// <summary>
    /// Settings for copying one source column to a destination, with flags that choose which text
    /// transformations are wanted.
    /// </summary>
    private sealed class ExcelImportMapping
    {
      public Runtime.Code.BusinessLogic.Attributes.AttributeStyleFieldType? NewAttributeFieldType { get; init; }

      public string Destination { get; init; } = string.Empty;

      public string SourceColumn { get; init; } = string.Empty;

      public bool WantTrim { get; init; }
      
      public bool WantHtmlEncode { get; init; }
      
      public bool WantConvertLineBreaksToHtml { get; init; }
      
      public bool WantDetectUrls { get; init; }
    }

    private sealed class ExcelImportTable
    {
      public string WorksheetName { get; set; } = string.Empty;

      public string NamedRangeName { get; set; } = string.Empty;

      public List<string> WorksheetNames { get; set; } = new();

      public List<string> NamedRangeNames { get; set; } = new();

      public List<string> Columns { get; set; } = new();

      public List<Dictionary<string, string>> Rows { get; set; } = new();
    }

    private sealed class ExcelImportResult
    {
      public int ImportedRowCount { get; set; }

      public int ImportedDataCount { get; set; }

      /// <summary>
      /// Read-only list properties, so callers add to the same lists instead of replacing them.
      /// </summary>
      public List<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase> ImportedTestCases { get; } = new();

      public List<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit> CreatedTestUnits { get; } = new();
    }

    /// <summary>
    /// The primary parameters run IsAttributes, IsQuickRows, IsHtmlColumn, while the secondary
    /// constructor takes Html, Attribute, QuickRow and reorders them. A null flag becomes false
    /// through == true, and a null column name is stored as null.
    /// </summary>
    private sealed record TestLibraryUniversalExportColumnDefinition(
      string Id,
      string ResourceName,
      string CsvColumnName,
      string DocumentColumnName,
      bool IsAttributes,
      bool IsQuickRows,
      bool IsHtmlColumn)
    {
      /// <summary>A column by its callers' names: Html for an HTML column, Attribute for the attributes, QuickRow for the quick rows.</summary>
      public TestLibraryUniversalExportColumnDefinition(string Id, string ResourceName, string? CsvColumnName, string? DocumentColumnName,
        bool? Html = null, bool? Attribute = null, bool? QuickRow = null)
        : this(Id, ResourceName, CsvColumnName!, DocumentColumnName!, Attribute == true, QuickRow == true, Html == true)
      {
      }

      /// <summary>
      /// Only Csv mode selects CsvColumnName; every other mode falls to DocumentColumnName, so a
      /// column built with a null name for the chosen mode returns null here.
      /// </summary>
      public string GetColumnName(TestLibraryUniversalExportMode mode)
      {
        return mode == TestLibraryUniversalExportMode.Csv ? CsvColumnName : DocumentColumnName;
      }
    }

    /// <summary>
    /// Either the project, user and scope object are set with Result null, or only Result is set
    /// with the three objects null, depending on the constructor used.
    /// </summary>
    private sealed record TestLibraryHtmlTemplateReportContext(
      Runtime.Code.BusinessLogic.Projects.Project? Project,
      Runtime.Code.BusinessLogic.UserManagement.User? User,
      Runtime.Code.BusinessLogic.Base.DBObjectBase? ScopeObject,
      IActionResult Result)
    {
      public TestLibraryHtmlTemplateReportContext(IActionResult result) : this(null, null, null, result)
      {
      }

      public TestLibraryHtmlTemplateReportContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        Runtime.Code.BusinessLogic.Base.DBObjectBase scopeObject) : this(project, user, scopeObject, null)
      {
      }
    }

    /// <summary>
    /// The primary constructor sets every member; the one below sets only Result and leaves all
    /// five entity members null.
    /// </summary>
    private sealed record CoverageReportContext(
      Runtime.Code.BusinessLogic.Projects.Project? Project,
      Runtime.Code.BusinessLogic.UserManagement.User? User,
      Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit? TestUnit,
      Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase? TestCase,
      Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariant? TestCaseVariant,
      IActionResult Result)
    {
      public CoverageReportContext(IActionResult result)
        : this(null, null, null, null, null, result)
      {
      }
    }
  }
}
