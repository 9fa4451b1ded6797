/*
 * Resolves the acting user's account name for trash operations and records each operation as a
 * ChangeLog row. Both run on the caller's review transaction.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

/// <summary>
/// Reads the active actor's identity and inserts trash operations into ChangeLog.
/// </summary>
internal static class ProjectTrashAudit {
    /// <summary>
    /// Correlates authenticated project actor with an active user account.
    /// </summary>
    internal static string RequireActiveActor(
        ReleaseReviewTransaction transaction,
        Project project,
        User actor
    ) => ReadActiveActor(transaction, project, actor) ??
        throw new UnauthorizedAccessException(
            "An active project user is required."
        );

    /// <summary>
    /// Returns null for an actor from another project or with a non-positive ID. Otherwise it
    /// returns the account name of an active user row matching both ID and UniqueID, or null when
    /// none matches or the value is not a string.
    /// </summary>
    internal static string? ReadActiveActor(
        ReleaseReviewTransaction transaction,
        Project project,
        User actor
    ) {
        if (actor.Project?.UniqueID != project.UniqueID || actor.ID <= 0) {
            return null;
        }
        return transaction.Value(
            "SELECT [SamName] FROM [Users] WHERE [ID]=@User AND [UniqueID]=@Unique AND [IsActive]=1",
            ("@User", actor.ID),
            ("@Unique", actor.UniqueID.ToString("D"))
        ) as string;
    }

    /// <summary>
    /// Stamps each row with a new GUID and local time, stores the operation as its enum name, and
    /// maps the trash kind to its table name.
    /// </summary>
    internal static void Write(
        ReleaseReviewTransaction transaction,
        string samName,
        string kind,
        int objectId,
        ChangeLogOperationType operation
    ) => transaction.Execute(
        """
        INSERT INTO [ChangeLog] ([UniqueID],[DateOfOperation],[UserSamName],[OperationType],[TableID],[TableName])
        VALUES (@Unique,@Now,@User,@Operation,@Object,@Table)
        """,
        ("@Unique", Guid.NewGuid()),
        ("@Now", DateTime.Now),
        ("@User", samName),
        ("@Operation", operation.ToString()),
        ("@Object", objectId),
        ("@Table", ProjectTrashSubtree.TableFor(kind))
    );
}
