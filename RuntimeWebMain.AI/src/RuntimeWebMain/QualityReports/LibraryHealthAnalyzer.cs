/*
 * Flags library test cases that look unhealthy and returns one page of the findings. Analyze first
 * runs Validate on the query. It then orders the cases by id, caps them at MaximumCases and builds
 * a finding for each through Finding. It keeps the findings that have at least one reason, and the
 * requested reason if one is set, then slices out the requested page. Completeness flags from the
 * caller decide which usage reasons may be raised and whether the report counts as complete.
 */
namespace RuntimeWebMain.QualityReports;

public sealed record LibraryHealthFinding(int TestCaseId,
                                          int TestUnitId,
                                          string? Title,
                                          bool IsQuick,
                                          DateTime? DateModified,
                                          int VisibleUsageCount,
                                          DateTime? LastVisibleExecution,
                                          IReadOnlyList<string> Reasons);

public sealed record LibraryHealthReport(DateTime CapturedUtc,
                                         int AgeDays,
                                         int ScannedCaseCount,
                                         int CandidateCount,
                                         bool IsComplete,
                                         int Limit,
                                         IReadOnlyList<LibraryHealthFinding> Findings,
                                         int Page,
                                         int PageSize)
{
  public int VisibleCaseCount { get; init; }
}

public static class LibraryHealthAnalyzer
{
  public const int MaximumCases = 2000;
  public const int MaximumUsages = 20000;
  /// <summary>
  /// These are the only codes a query may filter by, and Validate matches them exactly, so case
  /// matters.
  /// </summary>
  public static IReadOnlyList<string> ReasonCodes { get; } = Array.AsReadOnly(new[] { "NoVisibleUsage", "NeverVisiblyExecuted", "LongUnchanged",
                                                                                "MissingTitle", "MissingSteps", "MissingExpectedResults",
                                                                                "EmptyQuickContent", "NoVariants" });

  public static void Validate(LibraryHealthQuery query)
  {
    ArgumentNullException.ThrowIfNull(query);
    // Unit and case ids are optional but must be positive when given, and at most one of them may
    // be set.
    if (query.UnitId is <= 0 || query.CaseId is <= 0 || query.UnitId.HasValue && query.CaseId.HasValue
     || query.AgeDays is < 1 or > 36500 || query.Page is < 1 or > 100000
     || query.PageSize is < 1 or > 100
     || query.Reason is not null && !ReasonCodes.Contains(query.Reason))
      throw new ArgumentException("Invalid library health selection.", nameof(query));
  }

  public static LibraryHealthReport Analyze(IEnumerable<LibraryHealthCase> cases, LibraryHealthQuery query, DateTime capturedUtc,
                                            bool sourcesComplete = true, bool usagesComplete = true, int? visibleCaseCount = null)
  {
    Validate(query);
    if (capturedUtc.Kind != DateTimeKind.Utc) throw new ArgumentException("UTC required.", nameof(capturedUtc));
    var source = cases as IReadOnlyCollection<LibraryHealthCase> ?? cases.ToArray();
    var candidates = source.OrderBy(c => c.TestCaseId).Take(MaximumCases).ToArray();
    // The caller's visible count stands in for the source size when given. The report is marked
    // incomplete if that count differs from the number of cases analyzed, which includes the case
    // where more than 2000 cases arrive.
    var candidateCount = visibleCaseCount ?? source.Count;
    var ordered = candidates.Select(c => Finding(c, query, capturedUtc, usagesComplete)).Where(f => f.Reasons.Count > 0 && (query.Reason is null || f.Reasons.Contains(query.Reason))).ToArray();
    // Pages are one-based: page 3 with size 50 skips 100 findings and takes up to 50.
    var page = ordered.Skip((query.Page - 1) * query.PageSize).Take(query.PageSize).ToArray();
    // CandidateCount holds the number of matching findings before paging, not the number of cases
    // scanned.
    return new(capturedUtc, query.AgeDays, candidates.Length, ordered.Length, sourcesComplete && usagesComplete && candidateCount == candidates.Length && candidates.All(c => c.ContentComplete), MaximumCases, Array.AsReadOnly(page), query.Page, query.PageSize) { VisibleCaseCount = candidateCount };
  }

  static LibraryHealthFinding Finding(LibraryHealthCase c, LibraryHealthQuery query, DateTime capturedUtc, bool usagesComplete)
  {
    var reasons = new List<string>();
    // Usage reasons are raised only when usage data is complete, so a partial load cannot mark a
    // case unused.
    if (usagesComplete && c.VisibleUsageCount == 0) reasons.Add("NoVisibleUsage");
    if (usagesComplete && !c.HasVisibleExecution) reasons.Add("NeverVisiblyExecuted");
    // Min and max dates are treated as unset. With AgeDays 30, a case counts if it was last
    // modified 30 or more calendar days before the capture's local date, comparing date parts
    // only.
    if (c.ContentComplete && c.DateModified is { } modified && modified != DateTime.MinValue && modified != DateTime.MaxValue && modified.Date <= capturedUtc.ToLocalTime().Date.AddDays(-query.AgeDays)) reasons.Add("LongUnchanged");
    if (string.IsNullOrWhiteSpace(c.Title)) reasons.Add("MissingTitle");
    if (c.ContentComplete)
    {
      // A case with no variants gets only NoVariants. Otherwise quick cases are checked for quick
      // content and the rest for steps and expected results, and each reason is added once however
      // many variants fail.
      if (c.Variants.Count == 0) reasons.Add("NoVariants");
      else if (c.IsQuick)
      {
        if (c.Variants.Any(v => !v.HasQuickContent)) reasons.Add("EmptyQuickContent");
      }
      else
      {
        if (c.Variants.Any(v => !v.HasSteps)) reasons.Add("MissingSteps");
        if (c.Variants.Any(v => !v.HasExpectedResults)) reasons.Add("MissingExpectedResults");
      }
    }
    return new(c.TestCaseId, c.TestUnitId, c.Title, c.IsQuick, c.DateModified, c.VisibleUsageCount, c.LastVisibleExecution, Array.AsReadOnly(reasons.ToArray()));
  }
}
