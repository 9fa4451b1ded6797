/*
 * Record for one dated entry in an object's history, optionally carrying a test case revision,
 * library baseline or requirement ticket entry, plus a takeover flag.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels;

public sealed record ObjectHistoryEntry(
  DateTime AtUtc,
  TestCaseRevision? Revision,
  LibraryBaselineSummary? Baseline,
  bool IsTakeover,
  RequirementTicketHistoryEntry? Ticket = null);
