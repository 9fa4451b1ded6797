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
        LimitExceeded = 3
    }

    /// <summary>
    /// Reserves demo budget against the limits passed in.
    /// </summary>
    public interface IAiDemoBudgetStore
    {
        Task<DemoAiBudgetReservationResult> ReserveAsync(DemoAiBudgetReservation reservation, DemoAiBudgetLimits limits, CancellationToken cancellationToken);
    }
}
