/*
 * A scheduled job kind, named by Kind, that runs a job synchronously and can be cancelled.
 */
using System.Threading;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal interface IScheduledJobType
{
    string Kind { get; }
    void Execute(ScheduledJob job, CancellationToken cancellationToken);
}
