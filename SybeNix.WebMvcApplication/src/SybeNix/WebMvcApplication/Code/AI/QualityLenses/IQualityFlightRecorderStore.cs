/*
 * Synchronous store of flight snapshots for a quality lens, looked up by lens, project and user,
 * and optionally by a trigger key hash.
 */
using RuntimeWebMain.AI.QualityLenses;

namespace SybeNix.WebMvcApplication.Code.AI.QualityLenses;

public interface IQualityFlightRecorderStore
{
    IReadOnlyList<QualityFlightSnapshot> List(Guid lensId, string projectReference, string userReference);
    QualityFlightSnapshot Get(Guid snapshotId, Guid lensId, string projectReference, string userReference);
    QualityFlightSnapshot GetByTrigger(Guid lensId, string projectReference, string userReference, string triggerInstanceKeyHash);
    /// <summary>
    /// Takes the same trigger key hash that GetByTrigger reads by, and returns a snapshot in either
    /// case.
    /// </summary>
    QualityFlightSnapshot CreateOrGet(QualityFlightSnapshot snapshot, string projectReference, string userReference, string triggerInstanceKeyHash);
}
