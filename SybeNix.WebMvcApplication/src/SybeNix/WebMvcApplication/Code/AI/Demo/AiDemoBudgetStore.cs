using Microsoft.Data.Sqlite;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Demo
{
    /// <summary>
    /// Values start at 1, so 0 is no status; AlreadyReserved is separate from Reserved.
    /// </summary>
    public enum DemoAiBudgetReservationStatus
    {
        Reserved = 1,
        AlreadyReserved = 2,
        LimitExceeded = 3,
        Rejected = 4,
        Unknown = 5
    }

    /// <summary>
    /// The name the budget handler checks a granted reservation by (a static name, so the enum's
    /// own names stay unique).
    /// </summary>
    public static class DemoAiBudgetReservationStatusNames
    {
        extension(DemoAiBudgetReservationStatus)
        {
            public static DemoAiBudgetReservationStatus Accepted => DemoAiBudgetReservationStatus.Reserved;
        }
    }

    /// <summary>
    /// Reserves demo budget against the limits passed in.
    /// </summary>
    public interface IAiDemoBudgetStore
    {
        Task<DemoAiBudgetReservationResult> ReserveAsync(DemoAiBudgetReservation reservation, DemoAiBudgetLimits limits, CancellationToken cancellationToken);

        /// <summary>
        /// Settles an attempt after the provider answered: a rejected request gives its reserved
        /// budget back, any other outcome keeps it charged.
        /// </summary>
        Task FinalizeAsync(Guid attemptId, DemoAiBudgetReservationStatus status, CancellationToken cancellationToken);
    }
}
