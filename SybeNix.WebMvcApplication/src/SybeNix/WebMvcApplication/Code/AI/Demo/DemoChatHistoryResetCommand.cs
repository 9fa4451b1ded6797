/*
 * Offline command that deletes all chats and chat turns of one or two demo projects from the admin
 * SQLite database. RunAsync reads a JSON options file named on the command line and passes it to
 * ExecuteAsync. It prints the Result as JSON and returns exit code 0, or 1 for any exception.
 * ExecuteAsync checks the options, a marker file and pending executions, then counts and deletes
 * inside one transaction on an exclusively locked connection. A throw before Commit disposes the
 * transaction uncommitted, which rolls it back.
 */
using System.Text.Json;

using Dapper;

using Microsoft.Data.Sqlite;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Demo;

public static class DemoChatHistoryResetCommand
{
    public const string Switch = "--reset-demo-chat-history";

    public static async Task<int> RunAsync(string[] args)
    {
        try
        {
            // Accepts exactly two arguments: the switch itself and an absolute path to the options
            // file.
            if (args.Length != 2
                || args[0] is not Switch
                || !Path.IsPathFullyQualified(args[1]))
                throw new ArgumentException("Expected the offline reset switch and an absolute protected configuration path.");
            FileInfo file = new(args[1]);
            // Files over 16 KiB (16,384 bytes) are refused before being read.
            if (!file.Exists || file.Length > 16 * 1024)
                throw new InvalidDataException("Invalid reset configuration file.");
            Options options = JsonSerializer.Deserialize<Options>(
                await File.ReadAllTextAsync(file.FullName)) ?? throw new InvalidDataException("Missing reset configuration.");
            Result result = await ExecuteAsync(options, CancellationToken.None);
            Console.WriteLine(JsonSerializer.Serialize(result));
            return 0;
        }
        catch (Exception exception)
        {
            WriteSanitizedFailure(exception);
            return 1;
        }
    }

    /// <summary>
    /// Removes known exception detail from stderr while preserving an ordinary stack trace.
    /// </summary>
    private static void WriteSanitizedFailure(Exception exception)
    {
        // The exception message is left out; only the type name and stack trace reach stderr.
        Console.Error.WriteLine("Demo chat reset failed (" + exception.GetType().FullName +
            "). Check configuration, demo marker, exclusive database access and pending executions.\n" +
            exception.StackTrace);
    }

    public static Task<Result> ExecuteAsync(Options options, CancellationToken cancellationToken)
    {
        // All of these must hold: confirmation that the application is stopped, absolute paths, a
        // .sqlite extension in any letter case, an existing database and a demo-ai.required file
        // directly under ContentRoot.
        if (!options.ConfirmApplicationStopped
            || string.IsNullOrWhiteSpace(options.ContentRoot)
            || !Path.IsPathFullyQualified(options.ContentRoot)
            || string.IsNullOrWhiteSpace(options.AdminDatabasePath)
            || !Path.IsPathFullyQualified(options.AdminDatabasePath)
            || !string.Equals(Path.GetExtension(options.AdminDatabasePath), ".sqlite",
                StringComparison.OrdinalIgnoreCase)
            || !File.Exists(options.AdminDatabasePath)
            || !File.Exists(Path.Combine(options.ContentRoot, "demo-ai.required")))
            throw new InvalidOperationException("Offline reset requires an existing demo marker and existing admin database.");
        // Allows one or two GUIDs in hyphenated "D" form, none equal to Guid.Empty. Duplicates are
        // compared case-insensitively, so one GUID in upper and lower case is rejected.
        if (options.ProjectReferences is not { Length: >= 1 and <= 2 }
            || options.ProjectReferences.Any(value => !Guid.TryParseExact(value, "D",
                out Guid parsedValue) || parsedValue == Guid.Empty)
            || options.ProjectReferences.Distinct(StringComparer.OrdinalIgnoreCase).Count() != options.ProjectReferences.Length)
            throw new ArgumentException("Explicit distinct nonempty demo project GUIDs are required.");
        cancellationToken.ThrowIfCancellationRequested();
        // ReadWrite mode opens only an existing file instead of creating one, and with pooling
        // off, disposing the connection really closes it.
        SqliteConnectionStringBuilder builder = new()
        {
            DataSource = Path.GetFullPath(options.AdminDatabasePath),
            Mode = SqliteOpenMode.ReadWrite,
            Pooling = false
        };
        AiAdminDatabaseConnectionFactory factory = new(builder.ConnectionString);
        using SqliteConnection one = factory.CreateConnection();
        one.Open();
        // In exclusive locking mode SQLite holds the locks it acquires until the connection
        // closes, so other connections cannot interleave with the reset.
        one.Execute("PRAGMA locking_mode=EXCLUSIVE");
        using SqliteTransaction transaction = one.BeginTransaction();
        List<ChatScope> chats = [];
        int turnsDeleted = 0;
        foreach (string projectReference in options.ProjectReferences)
        {
            cancellationToken.ThrowIfCancellationRequested();
            object parameters = new
            {
                Project = projectReference,
                Queued = (int)AiExecutionStatus.Queued,
                Running = (int)AiExecutionStatus.Running
            };
            // One queued or running execution in any listed project aborts the whole reset,
            // including work already done for earlier projects.
            if (one.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiExecutions] WHERE [ProjectReference] = @Project " +
                    "AND ([Status] = @Queued OR [Status] = @Running)", parameters, transaction)
                != 0)
                throw new InvalidOperationException("Demo executions must finish before reset.");
            chats.AddRange(one.Query<ChatScope>("SELECT [ChatId], [ProjectReference], [UserReference] " +
                    "FROM [AiProjectChats] WHERE [ProjectReference] = @Project", parameters, transaction));
            // Turns are counted before deletion, so TurnsDeleted is the number found under the
            // project's chats, not the count of rows actually deleted.
            turnsDeleted += one.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiProjectChatTurns] t " +
                    "INNER JOIN [AiProjectChats] c ON c.[ChatId] = t.[ChatId] WHERE c.[ProjectReference] = @Project",
                parameters, transaction);
        }
        foreach (ChatScope chat in chats)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A chat's turns go before its chat row. The chat delete also matches the project and
            // user read earlier, taking all three parameters from the ChatScope itself.
            one.Execute("DELETE FROM [AiProjectChatTurns] WHERE [ChatId] = @ChatId",
                new { chat.ChatId }, transaction);
            one.Execute("DELETE FROM [AiProjectChats] WHERE [ChatId] = @ChatId " +
                    "AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference",
                chat, transaction);
        }
        transaction.Commit();
        // All work above runs synchronously. Projects is the number of references given, even when
        // a project had no chats.
        return Task.FromResult(new Result(options.ProjectReferences.Length, chats.Count, turnsDeleted));
    }

    public sealed record Options(string ContentRoot, string AdminDatabasePath, string[] ProjectReferences,
        bool ConfirmApplicationStopped);
    public sealed record Result(int Projects, int ChatsDeleted, int TurnsDeleted);
    /// <summary>
    /// Dapper fills these properties from the selected columns with the same names.
    /// </summary>
    private sealed class ChatScope
    {
        public Guid ChatId { get; set; }
        public string ProjectReference { get; set; } = string.Empty;
        public string UserReference { get; set; } = string.Empty;
    }
}
