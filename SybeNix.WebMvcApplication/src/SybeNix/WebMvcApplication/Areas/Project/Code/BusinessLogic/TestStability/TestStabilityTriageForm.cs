using System.Globalization;

using SybeNix.RuntimeClientServerShared.QualityReports;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability
{
    /// <summary>
    /// Raw triage form state plus conversions between DevExtreme DateBox text and DateTime.
    /// </summary>
    public sealed class TestStabilityTriageForm
    {
        /// <summary>
        /// Second-precision exception value rendered without a timezone suffix.
        /// </summary>
        private const string InputFormat = "yyyy-MM-dd'T'HH:mm:ss";

        /// <summary>
        /// Accepted input shapes from HTML and DevExtreme widgets.
        /// </summary>
        private static readonly string[] inputFormats =
        [
            "yyyy-MM-dd'T'HH:mm",
            InputFormat
        ];

        /// <summary>
        /// Optimistic revision last seen by the browser.
        /// </summary>
        public int? ExpectedRevision { get; set; }
        /// <summary>
        /// Submitted assignee identifier. Null means no assignee.
        /// </summary>
        public int? AssigneeId { get; set; }
        /// <summary>
        /// Submitted workflow status.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Submitted external ticket URL as raw browser text.
        /// </summary>
        public string TicketUrl { get; set; }
        /// <summary>
        /// Raw DateBox value; empty text means no exception.
        /// </summary>
        public string ExceptionUntilUtc { get; set; }
        /// <summary>
        /// Submitted exception reason as raw browser text.
        /// </summary>
        public string ExceptionReason { get; set; }
        /// <summary>
        /// Hidden lossless marker from the original value. Rewritten dates stay second-precision.
        /// </summary>
        public string OriginalExceptionUntilUtc { get; set; }

        /// <summary>
        /// Creates the form state from a persisted triage, keeping the full-precision original expiry.
        /// </summary>
        /// <param name="triage">Persisted triage supplying values.</param>
        /// <returns>New form state.</returns>
        public static TestStabilityTriageForm From(FailureGroupTriage triage) => new()
        {
            ExpectedRevision = triage?.Revision ?? 0,
            AssigneeId = triage?.AssigneeId,
            Status = triage?.Status ?? "Open",
            TicketUrl = triage?.TicketUrl,
            ExceptionUntilUtc = triage?.ExceptionUntilUtc.HasValue == true
                ? triage.ExceptionUntilUtc.Value.ToString(InputFormat, CultureInfo.InvariantCulture)
                : null,
            ExceptionReason = triage?.ExceptionReason,
            OriginalExceptionUntilUtc = triage?.ExceptionUntilUtc?.ToString("O", CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// Accepts an unchanged formatted value without silently coarsening the real expiry.
        /// </summary>
        /// <param name="untilUtc">Parsed expiry instant when accepted.</param>
        /// <returns><c>true</c> when accepted; otherwise <c>false</c>.</returns>
        public bool TryGetExceptionUntilUtc(out DateTime? untilUtc)
        {
            // untilUtc is set to null first, so an empty value returns true with no exception
            // date.
            untilUtc = null;
            if (string.IsNullOrEmpty(ExceptionUntilUtc)) return true;
            // Minute-only and second-precision text are both accepted, and both are read as UTC.
            if (!DateTime.TryParseExact(ExceptionUntilUtc, inputFormats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime date)) return false;
            // If the submitted value matches the stored original to the second, the original is
            // kept with its sub-second ticks, so an unchanged date is not coarsened. For example,
            // 10:00:00.7 shown as "10:00:00" is kept as 10:00:00.7.
            untilUtc = DateTime.TryParseExact(OriginalExceptionUntilUtc, "O", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime original)
                && original.Kind == DateTimeKind.Utc && original.Ticks / TimeSpan.TicksPerSecond == date.Ticks / TimeSpan.TicksPerSecond
                    ? original : date;
            return true;
        }
    }
}
