/*
 * Stores per-project, per-user AI chat conversations and their turns in two tables, AiProjectChats
 * and AiProjectChatTurns, and encrypts titles, questions, evidence, answers and errors with a data
 * protector. Every query also filters on project and user reference, so a chat or turn id alone
 * never reaches another scope. A turn is written as Pending by AppendTurnAsync and later settled
 * exactly once by CompleteTurnAsync or FailTurnAsync through UpdateTurnAsync. These writers, and
 * DeleteAsync, first take AiExecutionDatabaseLock in-process and then inside their transaction.
 * All work runs synchronously and is returned as an already completed Task.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text.Json;
using System.Runtime.CompilerServices;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

public sealed class SqlCeProjectAiChatHistoryStore : IProjectAiChatHistoryStore
{
    /// <summary>
    /// Used for every query here; each public method opens its own connection and disposes it
    /// before returning.
    /// </summary>
    private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;
    /// <summary>
    /// Protects and unprotects every encrypted column. Text protected under another purpose or key
    /// cannot be read back and raises CryptographicException, which the read methods log and turn
    /// into an omitted or null result.
    /// </summary>
    private readonly IDataProtector _payloadProtector;
    private readonly ILogger<SqlCeProjectAiChatHistoryStore>? _logger;
    private readonly JsonSerializerOptions _jsonOptions;
    /// <summary>
    /// The projection is refreshed inside AppendTurnAsync's transaction. MaximumTitleLength caps
    /// renamed titles only; initial titles use their own limit of 72 in CreateInitialTitle.
    /// </summary>
    private readonly AiProjectChatExecutionProjection _executionProjection; private const int MaximumTitleLength = 120;
    /// <summary>
    /// The JSON options use the Web defaults, with camelCase names and case-insensitive reading,
    /// for both serializing and deserializing evidence. The logger may be null and is passed to
    /// AiHandledExceptionLogger as is.
    /// </summary>
    public SqlCeProjectAiChatHistoryStore(IAiAdminDatabaseConnectionFactory connectionFactory, IDataProtectionProvider dataProtectionProvider, ILogger<SqlCeProjectAiChatHistoryStore>? logger = null) { _connectionFactory = connectionFactory; _logger = logger; _payloadProtector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.ProjectChatHistory.v1"); _jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web); _executionProjection = new AiProjectChatExecutionProjection(dataProtectionProvider); }

/// <summary>
/// Returns pinned chats first, then by most recent ModifiedUtc. Chats whose title cannot be
/// decrypted are logged and left out instead of failing the whole list.
/// </summary>
public Task<IReadOnlyList<ProjectAiChatHistoryItem>> ListAsync(string projectReference, string userReference, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    using var connection = _connectionFactory.CreateConnection();
    var rows = connection.Query<ProjectAiChatRow>(@"SELECT *
FROM [AiProjectChats]
WHERE [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference
ORDER BY [IsPinned] DESC, [ModifiedUtc] DESC",
        new { ProjectReference = projectReference, UserReference = userReference }).ToArray();
    // Counts come from a second grouped query over the same scope, which is skipped when there are
    // no chats.
    var counts = rows.Length == 0 ? new Dictionary<Guid, int>() : connection.Query<ProjectAiChatTurnCountRow>(@"SELECT t.[ChatId], COUNT(*) AS [TurnCount]
FROM [AiProjectChatTurns] t
INNER JOIN [AiProjectChats] c ON c.[ChatId] = t.[ChatId]
WHERE c.[ProjectReference] = @ProjectReference
  AND c.[UserReference] = @UserReference
GROUP BY t.[ChatId]",
        new { ProjectReference = projectReference, UserReference = userReference }).ToDictionary(row => row.ChatId, row => row.TurnCount);
    // A chat with no turns has no group row, so GetValueOrDefault gives it 0.
    foreach (var row in rows) row.TurnCount = counts.GetValueOrDefault(row.ChatId);
    var items = new List<ProjectAiChatHistoryItem>(rows.Length);
    foreach (var row in rows)
        try { items.Add(ToHistoryItem(row)); }
        catch (CryptographicException exception) { AiHandledExceptionLogger.Log(_logger, exception, "An AI project-chat history entry could not be decrypted and was omitted."); }
    return Task.FromResult<IReadOnlyList<ProjectAiChatHistoryItem>>(items);
}

/// <summary>
/// Returns null for an empty id, for a chat outside the scope, or when the title or any turn cannot
/// be decrypted. A single bad turn therefore hides the whole conversation.
/// </summary>
public Task<ProjectAiChatConversation?> GetAsync(Guid chatId, string projectReference, string userReference, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    if (chatId == Guid.Empty) return Task.FromResult<ProjectAiChatConversation?>(null);
    using var connection = _connectionFactory.CreateConnection();
    var chat = FindChat(connection, chatId, projectReference, userReference);
    if (chat is null) return Task.FromResult<ProjectAiChatConversation?>(null);
    try
    {
        // The turns query filters by ChatId alone because FindChat has already confirmed the chat
        // is in scope.
        var turns = connection.Query<ProjectAiChatTurnRow>(@"SELECT *
FROM [AiProjectChatTurns]
WHERE [ChatId] = @ChatId
ORDER BY [SequenceNumber]", new { ChatId = chatId }).Select(ToTurn).ToArray();
        return Task.FromResult<ProjectAiChatConversation?>(new ProjectAiChatConversation(
            chat.ChatId, Unprotect(chat.ProtectedTitle), chat.IsPinned, chat.CreatedUtc, chat.ModifiedUtc, turns));
    }
    catch (CryptographicException exception) { AiHandledExceptionLogger.Log(_logger, exception, "The requested AI project-chat conversation could not be decrypted."); return Task.FromResult<ProjectAiChatConversation?>(null); }
}

/// <summary>
/// Only reports whether the execution id is on some turn of a chat in this scope. Guid.Empty
/// answers false without a query.
/// </summary>
public Task<bool> ContainsExecutionAsync(Guid executionId, string projectReference, string userReference, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    if (executionId == Guid.Empty) return Task.FromResult(false);
    using var connection = _connectionFactory.CreateConnection();
    var count = connection.ExecuteScalar<int>(@"SELECT COUNT(*)
FROM [AiProjectChatTurns] t
INNER JOIN [AiProjectChats] c ON c.[ChatId] = t.[ChatId]
WHERE t.[ExecutionId] = @ExecutionId
  AND c.[ProjectReference] = @ProjectReference
  AND c.[UserReference] = @UserReference", new { ExecutionId = executionId, ProjectReference = projectReference, UserReference = userReference });
    return Task.FromResult(count > 0);
}

public Task<ProjectAiChatTurn?> FindTurnAsync(long turnNumber, string projectReference, string userReference, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    using var connection = _connectionFactory.CreateConnection();
    // The number is the turn's row id; the chat must belong to the given project and user.
    var row = connection.QuerySingleOrDefault<ProjectAiChatTurnRow>(@"SELECT t.*
FROM [AiProjectChatTurns] t
INNER JOIN [AiProjectChats] c ON c.[ChatId] = t.[ChatId]
WHERE t.[rowid] = @TurnNumber
  AND c.[ProjectReference] = @ProjectReference
  AND c.[UserReference] = @UserReference", new { TurnNumber = turnNumber, ProjectReference = projectReference, UserReference = userReference });
    // ToTurn runs inside the try so that a decryption failure yields null, not an exception.
    // Invalid evidence JSON still throws InvalidOperationException.
    try { return Task.FromResult(row is null ? null : ToTurn(row)); }
    catch (CryptographicException exception) { AiHandledExceptionLogger.Log(_logger, exception, "The requested AI project-chat turn could not be decrypted."); return Task.FromResult<ProjectAiChatTurn?>(null); }
}

private ProjectAiChatHistoryItem ToHistoryItem(ProjectAiChatRow row) =>
    new(row.ChatId, Unprotect(row.ProtectedTitle), row.IsPinned, row.CreatedUtc, row.ModifiedUtc, row.TurnCount);

/// <summary>
/// Status is stored as an int and cast back to the enum. Evidence JSON that deserializes to null,
/// such as the literal null, throws instead of producing a turn without evidence.
/// </summary>
private ProjectAiChatTurn ToTurn(ProjectAiChatTurnRow row) => new(
    row.TurnId, row.SequenceNumber, row.ExecutionId, (ProjectAiChatTurnStatus)row.Status,
    Unprotect(row.ProtectedQuestion), UnprotectOptional(row.ProtectedAnswer),
    JsonSerializer.Deserialize<ProjectAiChatEvidenceSet>(Unprotect(row.ProtectedEvidence), _jsonOptions)
        ?? throw new InvalidOperationException("Die gespeicherte Chat-Evidence ist ungültig."),
    row.ProviderCaption, row.ModelCaption, UnprotectOptional(row.ProtectedError), row.CreatedUtc, row.CompletedUtc);
private string Protect(string value) => _payloadProtector.Protect(value);
private string Unprotect(string value) => _payloadProtector.Unprotect(value);
/// <summary>
/// Null, empty and whitespace-only columns all map to null without calling the protector, because
/// pending turns have no answer or error.
/// </summary>
private string? UnprotectOptional(string? value) => string.IsNullOrWhiteSpace(value) ? null : Unprotect(value);
/// <summary>
/// Used only by RenameAsync. Example: a 130-character collapsed title becomes its first 119
/// characters plus "…", exactly 120 characters. A title that collapses to nothing throws
/// ArgumentException.
/// </summary>
private static string NormalizeTitle(string title)
{
    var normalized = CollapseWhitespace(title); if (string.IsNullOrWhiteSpace(normalized)) throw new ArgumentException("Der Chat-Titel darf nicht leer sein.", nameof(title));
    return normalized.Length > MaximumTitleLength ? normalized[..(MaximumTitleLength - 1)] + "…" : normalized;
}
/// <summary>
/// Unlike NormalizeTitle, this never throws on empty input. Example: an 80-character question gives
/// 71 characters plus "…", 72 in all.
/// </summary>
private static string CreateInitialTitle(string question)
{ var normalized = CollapseWhitespace(question); return normalized.Length <= 72 ? normalized : normalized[..71] + "…"; }
/// <summary>
/// A null separator splits on any whitespace, so "  a \n  b " becomes "a b". Null input becomes an
/// empty string.
/// </summary>
private static string CollapseWhitespace(string value) => string.Join(" ", (value ?? string.Empty).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
/// <summary>
/// Called first by every public method, so a blank project or user reference fails before any
/// database access.
/// </summary>
private static void ValidateScope(string projectReference, string userReference)
{ if (string.IsNullOrWhiteSpace(projectReference) || string.IsNullOrWhiteSpace(userReference)) throw new ArgumentException("Projekt- und Benutzerreferenz müssen gesetzt sein."); }

/// <summary>
/// Settles a pending turn for both completion and failure. It locks in-process, then in a
/// serializable transaction, so it cannot interleave with AppendTurnAsync or DeleteAsync.
/// </summary>
private Task UpdateTurnAsync(Guid executionId, string projectReference, string userReference, ProjectAiChatTurnStatus status, string? answer,
    string? errorMessage, string? providerCaption, string? modelCaption, DateTime completedUtc, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    using var execution = AiExecutionDatabaseLock.Enter(_connectionFactory, cancellationToken);
    using var connection = _connectionFactory.CreateConnection();
    connection.Open(); using var transaction = connection.BeginTransaction(IsolationLevel.Serializable); AiExecutionDatabaseLock.Acquire(connection, transaction);
    // The turn is located by execution id within the scope. If no such turn exists,
    // KeyNotFoundException is thrown and the transaction rolls back on dispose.
    var target = connection.QuerySingleOrDefault<ProjectAiChatTurnScopeRow>(@"SELECT t.[TurnId], t.[ChatId]
FROM [AiProjectChatTurns] t
INNER JOIN [AiProjectChats] c ON c.[ChatId] = t.[ChatId]
WHERE t.[ExecutionId] = @ExecutionId
  AND c.[ProjectReference] = @ProjectReference
  AND c.[UserReference] = @UserReference",
        new { ExecutionId = executionId, ProjectReference = projectReference, UserReference = userReference }, transaction)
        ?? throw new KeyNotFoundException("Der Chat-Turn wurde nicht gefunden.");
    // The Status = Pending guard makes settling one-shot. A second completion or failure for the
    // same execution updates 0 rows and leaves the first outcome in place.
    var updated = connection.Execute(@"UPDATE [AiProjectChatTurns]
SET [Status] = @Status,
	[ProtectedAnswer] = @ProtectedAnswer,
	[ProtectedError] = @ProtectedError,
	[ProviderCaption] = @ProviderCaption,
	[ModelCaption] = @ModelCaption,
	[CompletedUtc] = @CompletedUtc
WHERE [TurnId] = @TurnId AND [Status] = @Pending",
        new
        {
            target.TurnId,
            Pending = (int)ProjectAiChatTurnStatus.Pending,
            Status = (int)status,
            ProtectedAnswer = SqlCeNTextParameter.Create(answer is null ? null : Protect(answer)),
            ProtectedError = SqlCeNTextParameter.Create(errorMessage is null ? null : Protect(errorMessage)),
            ProviderCaption = providerCaption,
            ModelCaption = modelCaption,
            CompletedUtc = completedUtc
        }, transaction);
    // The chat's ModifiedUtc moves only when the turn was actually settled. The transaction is
    // committed either way, without raising an error.
    if (updated == 1) connection.Execute("UPDATE [AiProjectChats] SET [ModifiedUtc] = @ModifiedUtc WHERE [ChatId] = @ChatId",
        new { ModifiedUtc = completedUtc, target.ChatId }, transaction);
    transaction.Commit(); return Task.CompletedTask;
}

/// <summary>
/// Must run inside the caller's transaction so the chat is rolled back together with a failed first
/// turn. The returned row has IsPinned false, matching the 0 that is inserted.
/// </summary>
private ProjectAiChatRow CreateChat(IDbConnection db, IDbTransaction transaction, string projectReference, string userReference, string question, DateTime createdUtc)
{
    var chat = new ProjectAiChatRow { ChatId = Guid.NewGuid(), ProjectReference = projectReference, UserReference = userReference,
        ProtectedTitle = Protect(CreateInitialTitle(question)), CreatedUtc = createdUtc, ModifiedUtc = createdUtc };
    db.Execute(@"INSERT INTO [AiProjectChats]
(
	[ChatId], [ProjectReference], [UserReference], [ProtectedTitle],
	[IsPinned], [CreatedUtc], [ModifiedUtc]
)
VALUES
(
	@ChatId, @ProjectReference, @UserReference, @ProtectedTitle,
	0, @CreatedUtc, @ModifiedUtc
)",
new
{
    chat.ChatId, chat.ProjectReference, chat.UserReference, ProtectedTitle = SqlCeNTextParameter.Create(chat.ProtectedTitle),
    chat.CreatedUtc, chat.ModifiedUtc
}, transaction);
    return chat;
}

/// <summary>
/// The transaction is optional so the same scoped lookup serves both GetAsync, which runs without
/// one, and the locked writers.
/// </summary>
private static ProjectAiChatRow? FindChat(IDbConnection db, Guid chatId, string projectReference, string userReference, IDbTransaction? transaction = null) =>
    db.QuerySingleOrDefault<ProjectAiChatRow>(@"SELECT *
FROM [AiProjectChats]
WHERE [ChatId] = @ChatId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference",
        new { ChatId = chatId, ProjectReference = projectReference, UserReference = userReference }, transaction);

/// <summary>
/// Either creates a chat, when chatId is null, or appends to an existing one in scope. Any
/// exception before Commit leaves nothing behind, including a chat newly created in this call.
/// </summary>
public Task<ProjectAiChatTurnAppendResult> AppendTurnAsync(Guid? chatId, string projectReference, string userReference, string question,
    ProjectAiChatEvidenceSet evidence, Guid executionId, DateTime createdUtc, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    ArgumentNullException.ThrowIfNull(evidence);
    // A default createdUtc is rejected because it becomes both the turn time and the chat's
    // ModifiedUtc.
    if (executionId == Guid.Empty || createdUtc == default) throw new ArgumentException("Der neue Chat-Turn ist unvollständig.");
    // The question is normalized before the lock is taken, so invalid input does not hold it.
    var normalizedQuestion = NormalizeQuestion(question);
    using var execution = AiExecutionDatabaseLock.Enter(_connectionFactory, cancellationToken);
    using var connection = _connectionFactory.CreateConnection();
    connection.Open(); using var transaction = connection.BeginTransaction(IsolationLevel.Serializable); AiExecutionDatabaseLock.Acquire(connection, transaction);
    var chat = chatId is null ? CreateChat(connection, transaction, projectReference, userReference, normalizedQuestion, createdUtc)
        : FindChat(connection, chatId.Value, projectReference, userReference, transaction) ?? throw new KeyNotFoundException("Der Projektchat wurde nicht gefunden.");
    // At most one Pending turn per chat is allowed; another question must wait until
    // UpdateTurnAsync settles the running one.
    var pending = connection.ExecuteScalar<int>(@"SELECT COUNT(*) FROM [AiProjectChatTurns]
WHERE [ChatId] = @ChatId AND [Status] = @Status", new { chat.ChatId, Status = (int)ProjectAiChatTurnStatus.Pending }, transaction);
    if (pending > 0) throw new InvalidOperationException("In diesem Chat läuft bereits eine Anfrage.");
    // Sequence numbers start at 1: in an empty chat MAX is NULL, so COALESCE gives 0 + 1. After
    // turns 1 to 3 the new turn is 4.
    var sequence = connection.ExecuteScalar<int>("SELECT COALESCE(MAX([SequenceNumber]), 0) + 1 FROM [AiProjectChatTurns] WHERE [ChatId] = @ChatId", new { chat.ChatId }, transaction);
    var row = new ProjectAiChatTurnRow { TurnId = Guid.NewGuid(), ChatId = chat.ChatId, SequenceNumber = sequence,
        ExecutionId = executionId, Status = (int)ProjectAiChatTurnStatus.Pending, ProtectedQuestion = Protect(normalizedQuestion),
        ProtectedEvidence = Protect(JsonSerializer.Serialize(evidence, _jsonOptions)), CreatedUtc = createdUtc };
    connection.Execute(@"INSERT INTO [AiProjectChatTurns]
(
	[TurnId], [ChatId], [SequenceNumber], [ExecutionId], [Status],
	[ProtectedQuestion], [ProtectedEvidence], [CreatedUtc]
)
VALUES
(
	@TurnId, @ChatId, @SequenceNumber, @ExecutionId, @Status,
	@ProtectedQuestion, @ProtectedEvidence, @CreatedUtc
)",
        new
        {
            row.TurnId, row.ChatId, row.SequenceNumber, row.ExecutionId, row.Status,
            ProtectedQuestion = SqlCeNTextParameter.Create(row.ProtectedQuestion),
            ProtectedEvidence = SqlCeNTextParameter.Create(row.ProtectedEvidence),
            row.CreatedUtc
        }, transaction);
    connection.Execute("UPDATE [AiProjectChats] SET [ModifiedUtc] = @ModifiedUtc WHERE [ChatId] = @ChatId", new { ModifiedUtc = createdUtc, chat.ChatId }, transaction);
    // The projection is synchronized in the same transaction before Commit, so it is updated
    // together with the inserted turn.
    _executionProjection.Synchronize(connection, transaction, executionId);
    transaction.Commit();
    // The returned turn is built from the plaintext question and evidence already in hand, rather
    // than by reading back and decrypting the row.
    var turn = new ProjectAiChatTurn(row.TurnId, row.SequenceNumber, row.ExecutionId, ProjectAiChatTurnStatus.Pending,
        normalizedQuestion, null, evidence, null, null, null, row.CreatedUtc, null);
    // The sequence number goes where ToHistoryItem passes the turn count. Turns here are removed
    // only together with their chat, so for numbers 1 to n this equals the count.
    return Task.FromResult(new ProjectAiChatTurnAppendResult(new ProjectAiChatHistoryItem(chat.ChatId, Unprotect(chat.ProtectedTitle), chat.IsPinned, chat.CreatedUtc, createdUtc, sequence), turn));
}

public Task CompleteTurnAsync(Guid executionId, string projectReference, string userReference, string answer,
    string providerCaption, string modelCaption, DateTime completedUtc, CancellationToken cancellationToken) =>
    UpdateTurnAsync(executionId, projectReference, userReference, ProjectAiChatTurnStatus.Succeeded, answer, null, providerCaption, modelCaption, completedUtc, cancellationToken);

/// <summary>
/// Only Failed and Rejected are accepted. Provider and model captions are stored as null for
/// failures.
/// </summary>
public Task FailTurnAsync(Guid executionId, string projectReference, string userReference, ProjectAiChatTurnStatus status, string errorMessage, DateTime completedUtc, CancellationToken cancellationToken)
{
    if (status is not ProjectAiChatTurnStatus.Failed and not ProjectAiChatTurnStatus.Rejected)
        throw new ArgumentOutOfRangeException(nameof(status));
    return UpdateTurnAsync(executionId, projectReference, userReference, status, null, errorMessage, null, null, completedUtc, cancellationToken);
}

/// <summary>
/// Runs without the execution lock or a transaction because it writes a single row. Renaming also
/// sets ModifiedUtc to now, which moves the chat up in ListAsync.
/// </summary>
public Task RenameAsync(Guid chatId, string projectReference, string userReference, string title, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    var normalized = NormalizeTitle(title);
    using var connection = _connectionFactory.CreateConnection();
    var updated = connection.Execute(@"UPDATE [AiProjectChats]
SET [ProtectedTitle] = @ProtectedTitle, [ModifiedUtc] = @ModifiedUtc
WHERE [ChatId] = @ChatId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference",
        new { ChatId = chatId, ProjectReference = projectReference, UserReference = userReference,
            ProtectedTitle = SqlCeNTextParameter.Create(Protect(normalized)), ModifiedUtc = DateTime.UtcNow });
    // Zero rows means the chat does not exist or belongs to another project or user; both cases
    // are reported the same way.
    if (updated == 0) throw new KeyNotFoundException("Der Projektchat wurde nicht gefunden.");
    return Task.CompletedTask;
}
/// <summary>
/// Pinning or unpinning also sets ModifiedUtc to now, which changes the chat's order among pinned
/// and unpinned chats.
/// </summary>
public Task SetPinnedAsync(Guid chatId, string projectReference, string userReference, bool isPinned, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    using var connection = _connectionFactory.CreateConnection();
    var updated = connection.Execute(@"UPDATE [AiProjectChats]
SET [IsPinned] = @IsPinned, [ModifiedUtc] = @ModifiedUtc
WHERE [ChatId] = @ChatId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference",
        new { ChatId = chatId, ProjectReference = projectReference, UserReference = userReference, IsPinned = isPinned, ModifiedUtc = DateTime.UtcNow });
    if (updated == 0) throw new KeyNotFoundException("Der Projektchat wurde nicht gefunden.");
    return Task.CompletedTask;
}

/// <summary>
/// Unlike the turn writers, this uses the default isolation level but still takes both lock steps.
/// </summary>
public Task DeleteAsync(Guid chatId, string projectReference, string userReference, CancellationToken cancellationToken)
{
    cancellationToken.ThrowIfCancellationRequested(); ValidateScope(projectReference, userReference);
    using var execution = AiExecutionDatabaseLock.Enter(_connectionFactory, cancellationToken);
    using var connection = _connectionFactory.CreateConnection(); connection.Open();
    using var transaction = connection.BeginTransaction(); AiExecutionDatabaseLock.Acquire(connection, transaction);
    // The scope check happens here; the DELETE statements below filter on ChatId only.
    var chat = FindChat(connection, chatId, projectReference, userReference, transaction) ?? throw new KeyNotFoundException("Der Projektchat wurde nicht gefunden.");
    // Turns are deleted before their chat row in the same transaction, so a failure leaves both
    // tables untouched.
    connection.Execute("DELETE FROM [AiProjectChatTurns] WHERE [ChatId] = @ChatId", new { ChatId = chatId }, transaction);
    connection.Execute("DELETE FROM [AiProjectChats] WHERE [ChatId] = @ChatId", new { ChatId = chatId }, transaction);
    transaction.Commit(); return Task.CompletedTask;
}

/// <summary>
/// A new router is created for each call; question normalization is delegated to it entirely.
/// </summary>
private static string NormalizeQuestion(string question) => new ProjectAiChatQueryRouter().NormalizeQuestion(question);
}

/// <summary>
/// Maps SELECT * rows from AiProjectChats. TurnCount is not written by CreateChat; ListAsync fills
/// it from the grouped count query.
/// </summary>
internal sealed class ProjectAiChatRow
{
    public Guid ChatId { get; set; }
    public string ProjectReference { get; set; } = string.Empty;
    public string UserReference { get; set; } = string.Empty;
    public string ProtectedTitle { get; set; } = string.Empty;
    public bool IsPinned { get; set; }
    public DateTime CreatedUtc { get; set; }
    public DateTime ModifiedUtc { get; set; }
    public int TurnCount { get; set; }
}
/// <summary>
/// One stored turn. Status holds the int value of ProjectAiChatTurnStatus, and the Protected
/// properties hold protector output, not plaintext.
/// </summary>
internal sealed class ProjectAiChatTurnRow
{
    public Guid TurnId { get; set; }
    public Guid ChatId { get; set; }
    public int SequenceNumber { get; set; }
    public Guid ExecutionId { get; set; }
    public int Status { get; set; }
    public string ProtectedQuestion { get; set; } = string.Empty;
    public string ProtectedEvidence { get; set; } = string.Empty;
    /// <summary>
    /// Null until UpdateTurnAsync settles the turn; CompletedUtc follows the same pattern.
    /// </summary>
    public string? ProtectedAnswer { get; set; }
    public string? ProtectedError { get; set; }
    /// <summary>
    /// The captions are stored unencrypted, unlike the question, evidence, answer and error.
    /// </summary>
    public string? ProviderCaption { get; set; }
    public string? ModelCaption { get; set; }
    public DateTime CreatedUtc { get; set; }
    public DateTime? CompletedUtc { get; set; }
}
/// <summary>
/// Holds only the turn and chat ids that UpdateTurnAsync needs to update the turn and touch its
/// chat.
/// </summary>
internal sealed class ProjectAiChatTurnScopeRow { public Guid TurnId { get; set; } public Guid ChatId { get; set; } }
/// <summary>
/// One row of the grouped turn-count query in ListAsync, keyed by chat id.
/// </summary>
internal sealed class ProjectAiChatTurnCountRow { public Guid ChatId { get; set; } public int TurnCount { get; set; } }
