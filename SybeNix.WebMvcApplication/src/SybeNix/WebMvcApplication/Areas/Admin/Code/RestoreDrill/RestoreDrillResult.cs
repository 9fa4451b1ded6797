/*
 * Restore drill outcome: a pass flag, a code and item counts.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.Code.RestoreDrill;

public sealed record RestoreDrillResult(bool Passed,string Code,int ManagedAttachments,int ExternalAttachments,
  int Schedules,int ScheduleRuns,int Keys);
