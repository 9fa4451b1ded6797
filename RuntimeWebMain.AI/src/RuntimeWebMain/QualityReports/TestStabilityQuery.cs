/*
 * Filter settings for a stability query: optional plan, environment and UTC time bounds, plus a
 * run lookback defaulting to 50.
 */
using System.Security.Cryptography;
using System.Text.Json;

namespace RuntimeWebMain.QualityReports;

public sealed class TestStabilityQuery {
    public int? TestPlanId { get; set; }
    public int? TestEnvironmentId { get; set; }
    public DateTime? FromUtc { get; set; }
    public DateTime? ToUtc { get; set; }
    public int LookbackRuns { get; set; } = 50;
}
