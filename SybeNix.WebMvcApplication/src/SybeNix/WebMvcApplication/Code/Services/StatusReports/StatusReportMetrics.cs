/*
 * Holds item counts by outcome plus a traffic-light label stored as a string.
 */
namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

internal sealed record StatusReportMetrics(
    int Total, int Completed, int Passed, int Failed, int Partial,
    int Blocked, int Open, string TrafficLight);
