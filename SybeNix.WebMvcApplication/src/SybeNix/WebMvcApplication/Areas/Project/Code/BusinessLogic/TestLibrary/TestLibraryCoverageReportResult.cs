/*
 * Holds a coverage report's table and title, its unit, case, variant and usage counts, and the
 * last execution date.
 */
using System;
using System.Data;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryCoverageReportResult(
  DataTable Table,
  string Title,
  int TestUnitCount,
  int TestCaseCount,
  int VariantCount,
  int UsageCount,
  int ExecutedUsageCount,
  DateTime? LastExecutionDate
);
