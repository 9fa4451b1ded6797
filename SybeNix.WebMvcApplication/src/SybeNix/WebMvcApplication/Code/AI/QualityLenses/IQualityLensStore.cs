/*
 * Synchronous store for quality lens definitions and their snapshots, scoped by project and, for
 * most reads, also by user.
 */
using RuntimeWebMain.AI.QualityLenses;

namespace SybeNix.WebMvcApplication.Code.AI.QualityLenses;

public interface IQualityLensStore
{
    IReadOnlyList<QualityLensListItem> List(string projectReference, string userReference);
    QualityLensDefinition? GetAccessible(Guid lensId, string projectReference, string userReference);
    /// <summary>
    /// Unlike GetAccessible, this lookup and Count take no user reference.
    /// </summary>
    QualityLensDefinition? GetProjectScoped(Guid lensId, string projectReference);
    int Count(string projectReference);
    QualityLensDefinition Create(QualityLensDefinition definition);
    /// <summary>
    /// Update and Delete take the version id the caller last read and report their outcome as a
    /// bool.
    /// </summary>
    bool Update(QualityLensDefinition definition, Guid expectedVersionId);
    bool Delete(Guid lensId, string projectReference, Guid expectedVersionId);
    QualityLensSnapshot? GetSnapshot(Guid lensId, string projectReference, string userReference);
    void UpsertSnapshot(QualityLensSnapshot snapshot, string projectReference, string userReference);
}
