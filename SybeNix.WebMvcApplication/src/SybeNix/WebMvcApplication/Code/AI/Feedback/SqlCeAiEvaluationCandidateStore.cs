/*
 * Persists evaluation candidates in the AiEvaluationCandidates table through Dapper, opening a new
 * connection from the injected factory for each call. A candidate enters as a draft via
 * CreateDraftAsync, is read back by GetAsync or ListAsync, and leaves the draft state only through
 * ReviewAsync, which approves or denies it once. The check value is protected with the data
 * protector before insert and unprotected in ToCandidate. Every read path goes through
 * ToCandidate, which runs the same Validate used on creation. Revision together with the Draft
 * status guards a review against concurrent changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback;

/// <summary>
/// Database-backed candidate store. The machine-readable check value is stored
/// in protected form so that it cannot be read or changed directly in the database.
/// </summary>
public sealed class SqlCeAiEvaluationCandidateStore : IAiEvaluationCandidateStore
{
    private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;
    private readonly IDataProtector _protector;

    public SqlCeAiEvaluationCandidateStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider)
    {
        _connectionFactory = connectionFactory;
        // The purpose string scopes the protector, and a payload unprotects only under the same
        // string. Changing it would make every ProtectedCheckValue already stored fail in
        // ToCandidate.
        _protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.EvaluationCandidate.v1");
    }

    public Task<AiEvaluationCandidate> CreateDraftAsync(AiEvaluationCandidate candidate, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Creation accepts only a fresh draft, meaning Status Draft and Revision 1, on top of the
        // general checks in Validate.
        Validate(candidate, requireDraft: true);
        using var connection = _connectionFactory.CreateConnection();
        // Reviewer columns are written as NULL because a draft has no reviewer yet. Enums go in as
        // their int values, and the check value is stored only in protected form.
        connection.Execute(
            """
            INSERT INTO [AiEvaluationCandidates]
            (
            	[CandidateId], [Revision], [Status], [SourceFeatureId], [SourceCapabilityId],
            	[SourceResultKind], [SourceReason], [FeedbackCountSnapshot], [BaseCaseId], [CheckKind],
            	[DataClassification], [ProtectedCheckValue], [CreatedByPseudonym], [ReviewedByPseudonym],
            	[CreatedUtc], [ModifiedUtc], [ReviewedUtc]
            )
            VALUES
            (
            	@CandidateId, @Revision, @Status, @SourceFeatureId, @SourceCapabilityId,
            	@SourceResultKind, @SourceReason, @FeedbackCountSnapshot, @BaseCaseId, @CheckKind,
            	@DataClassification, @ProtectedCheckValue, @CreatedByPseudonym, NULL,
            	@CreatedUtc, @ModifiedUtc, NULL
            )
            """,
            new
            {
                candidate.CandidateId,
                candidate.Revision,
                Status = (int)candidate.Status,
                candidate.SourceFeatureId,
                candidate.SourceCapabilityId,
                SourceResultKind = (int)candidate.SourceResultKind,
                SourceReason = (int)candidate.SourceReason,
                candidate.FeedbackCountSnapshot,
                candidate.BaseCaseId,
                CheckKind = (int)candidate.CheckKind,
                DataClassification = (int)candidate.DataClassification,
                ProtectedCheckValue = _protector.Protect(candidate.CheckValue),
                candidate.CreatedByPseudonym,
                candidate.CreatedUtc,
                candidate.ModifiedUtc
            });
        // The caller's object comes back as passed in; nothing the insert produces is read back.
        return Task.FromResult(candidate);
    }

    public Task<AiEvaluationCandidate?> GetAsync(Guid candidateId, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // An empty id yields null without opening a connection.
        if (candidateId == Guid.Empty)
        {
            return Task.FromResult<AiEvaluationCandidate?>(null);
        }

        using var connection = _connectionFactory.CreateConnection();
        var row = connection.QuerySingleOrDefault<AiEvaluationCandidateRow>(
            "SELECT * FROM [AiEvaluationCandidates] WHERE [CandidateId] = @CandidateId",
            new { CandidateId = candidateId });
        // ToCandidate unprotects and validates, so a row that fails either step throws here rather
        // than returning null.
        return Task.FromResult(row is null ? null : ToCandidate(row));
    }

    public Task<IReadOnlyList<AiEvaluationCandidate>> ListAsync(int maximumCount, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Keeps the interpolated LIMIT between 1 and 500: 0 or a negative count becomes 1, and
        // 1000 becomes 500.
        var safeLimit = Math.Clamp(maximumCount, 1, 500);
        using var connection = _connectionFactory.CreateConnection();
        var rows = connection.Query<AiEvaluationCandidateRow>(
            $"SELECT * FROM [AiEvaluationCandidates] ORDER BY [ModifiedUtc] DESC LIMIT {safeLimit}");
        return Task.FromResult<IReadOnlyList<AiEvaluationCandidate>>(rows.Select(ToCandidate).ToArray());
    }

    public Task<AiEvaluationCandidate> ReviewAsync(
        Guid candidateId,
        int expectedRevision,
        AiEvaluationCandidateStatus status,
        string reviewerPseudonym,
        DateTime reviewedUtc,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Only Approved or Denied is an allowed outcome. Draft or any other status is rejected
        // before any database work.
        if (candidateId == Guid.Empty || expectedRevision < 1 || status is not (
            AiEvaluationCandidateStatus.Approved or AiEvaluationCandidateStatus.Denied))
        {
            throw new ArgumentException("Die Kandidatenprüfung ist ungültig.");
        }

        RequirePseudonym(reviewerPseudonym);
        // Relabels the time as UTC without shifting its clock value, so the stored ReviewedUtc and
        // ModifiedUtc keep what the caller gave.
        reviewedUtc = SpecifyUtc(reviewedUtc);
        using var connection = _connectionFactory.CreateConnection();
        // The WHERE clause makes a review one-shot. For a Draft at revision 1, a call with
        // expectedRevision 1 sets revision 2 and the new status. A second call with
        // expectedRevision 1 then matches no row, because both the revision and the status have
        // moved on.
        var changedRows = connection.Execute(
            """
            UPDATE [AiEvaluationCandidates]
            SET [Revision] = [Revision] + 1, [Status] = @Status,
            	[ReviewedByPseudonym] = @Reviewer, [ReviewedUtc] = @ReviewedUtc,
            	[ModifiedUtc] = @ReviewedUtc
            WHERE [CandidateId] = @CandidateId AND [Revision] = @ExpectedRevision AND [Status] = @DraftStatus
            """,
            new
            {
                CandidateId = candidateId,
                ExpectedRevision = expectedRevision,
                Status = (int)status,
                DraftStatus = (int)AiEvaluationCandidateStatus.Draft,
                Reviewer = reviewerPseudonym,
                ReviewedUtc = reviewedUtc
            });
        // Zero changed rows covers an unknown id, a stale revision or an already reviewed
        // candidate, and the exception does not tell these apart.
        if (changedRows != 1)
        {
            throw new InvalidOperationException("Der Evaluationskandidat wurde bereits geändert oder geprüft.");
        }

        // Re-reads the row so the result carries the incremented revision and the review fields as
        // stored, validated again through ToCandidate.
        var row = connection.QuerySingle<AiEvaluationCandidateRow>(
            "SELECT * FROM [AiEvaluationCandidates] WHERE [CandidateId] = @CandidateId",
            new { CandidateId = candidateId });
        return Task.FromResult(ToCandidate(row));
    }

    /// <summary>
    /// Casts the stored ints back to enums and relabels every time as UTC. Validate with
    /// requireDraft false then still rejects undefined enum values, so an out-of-range stored int
    /// throws instead of reaching the caller.
    /// </summary>
    private AiEvaluationCandidate ToCandidate(AiEvaluationCandidateRow row)
    {
        var value = new AiEvaluationCandidate
        {
            CandidateId = row.CandidateId,
            Revision = row.Revision,
            Status = (AiEvaluationCandidateStatus)row.Status,
            SourceFeatureId = row.SourceFeatureId,
            SourceCapabilityId = row.SourceCapabilityId,
            SourceResultKind = (AiFeedbackResultKind)row.SourceResultKind,
            SourceReason = (AiFeedbackReason)row.SourceReason,
            FeedbackCountSnapshot = row.FeedbackCountSnapshot,
            BaseCaseId = row.BaseCaseId,
            CheckKind = (AiEvaluationCandidateCheckKind)row.CheckKind,
            DataClassification = (AiEvaluationCandidateDataClassification)row.DataClassification,
            CheckValue = _protector.Unprotect(row.ProtectedCheckValue),
            CreatedByPseudonym = row.CreatedByPseudonym,
            ReviewedByPseudonym = row.ReviewedByPseudonym,
            CreatedUtc = SpecifyUtc(row.CreatedUtc),
            ModifiedUtc = SpecifyUtc(row.ModifiedUtc),
            ReviewedUtc = row.ReviewedUtc is null ? null : SpecifyUtc(row.ReviewedUtc.Value)
        };
        Validate(value, requireDraft: false);
        return value;
    }

    /// <summary>
    /// Shared by creation and every read. The feedback count must be at least 3, so 2 is rejected.
    /// The check value must be non-blank and at most 2000 characters. SourceReason may not be None,
    /// and ModifiedUtc may not precede CreatedUtc. The draft-only conditions apply when
    /// requireDraft is true.
    /// </summary>
    private static void Validate(AiEvaluationCandidate value, bool requireDraft)
    {
        ArgumentNullException.ThrowIfNull(value);
        RequireId(value.SourceFeatureId);
        RequireId(value.SourceCapabilityId);
        RequireId(value.BaseCaseId);
        RequirePseudonym(value.CreatedByPseudonym);
        if (value.CandidateId == Guid.Empty
            || value.Revision < 1
            || requireDraft && (value.Status != AiEvaluationCandidateStatus.Draft || value.Revision != 1)
            || !Enum.IsDefined(value.Status)
            || !Enum.IsDefined(value.SourceResultKind)
            || value.SourceReason == AiFeedbackReason.None
            || !Enum.IsDefined(value.SourceReason)
            || !Enum.IsDefined(value.CheckKind)
            || !Enum.IsDefined(value.DataClassification)
            || value.FeedbackCountSnapshot < 3
            || string.IsNullOrWhiteSpace(value.CheckValue)
            || value.CheckValue.Length > 2000
            || value.CreatedUtc == default
            || value.ModifiedUtc < value.CreatedUtc)
        {
            throw new ArgumentException("Der Evaluationskandidat ist ungültig.", nameof(value));
        }
    }

    /// <summary>
    /// Accepts 1 to 200 characters of letters, digits, '.', '-', '_' or ':'. For example,
    /// "feature.summary-v2" passes, while "a b" fails on the space.
    /// </summary>
    private static void RequireId(string value)
    {
        if (string.IsNullOrWhiteSpace(value)
            || value.Length > 200
            || !value.All(static character => char.IsLetterOrDigit(character) || character is '.' or '-' or '_' or ':'))
        {
            throw new ArgumentException("Eine Kandidatenkennung ist ungültig.");
        }
    }

    /// <summary>
    /// A pseudonym must be exactly 64 hexadecimal characters in either letter case; any other
    /// length fails before the characters are checked.
    /// </summary>
    private static void RequirePseudonym(string value)
    {
        if (value.Length != 64 || !value.All(Uri.IsHexDigit))
        {
            throw new ArgumentException("Die Kandidaten-Pseudoreferenz ist ungültig.");
        }
    }

    /// <summary>
    /// Changes only the Kind flag, so 10:00 read from the database stays 10:00, now marked UTC.
    /// </summary>
    private static DateTime SpecifyUtc(DateTime value)
    {
        return DateTime.SpecifyKind(value, DateTimeKind.Utc);
    }
}

/// <summary>
/// Dapper fills these properties from the columns of the same names. Enums stay ints here and are
/// cast in ToCandidate. The reviewer fields are nullable because drafts are inserted with NULL in
/// both.
/// </summary>
internal sealed class AiEvaluationCandidateRow
{
    public Guid CandidateId { get; set; }
    public int Revision { get; set; }
    public int Status { get; set; }
    public string SourceFeatureId { get; set; } = string.Empty;
    public string SourceCapabilityId { get; set; } = string.Empty;
    public int SourceResultKind { get; set; }
    public int SourceReason { get; set; }
    public int FeedbackCountSnapshot { get; set; }
    public string BaseCaseId { get; set; } = string.Empty;
    public int CheckKind { get; set; }
    public int DataClassification { get; set; }
    public string ProtectedCheckValue { get; set; } = string.Empty;
    public string CreatedByPseudonym { get; set; } = string.Empty;
    public string? ReviewedByPseudonym { get; set; }
    public DateTime CreatedUtc { get; set; }
    public DateTime ModifiedUtc { get; set; }
    public DateTime? ReviewedUtc { get; set; }
}
