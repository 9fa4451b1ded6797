/*
 * Immutable subscription data: id, revision, target, report input, enabled flag and an optional
 * next timestamp.
 */
namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

internal sealed record StatusReportSubscription(
    long Id, long Revision, string Kind, string TargetId,
    string Title, StatusReportInput Input, bool Enabled,
    DateTimeOffset? Next, string CreatorName);
