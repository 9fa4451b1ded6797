/*
 * A FIFO gate where each caller passes the limit that applies at that moment, so the limit can
 * change between calls. Callers either get a lease at once or queue as a waiter. Releasing a lease
 * hands freed capacity to the queue head while the head's own limit allows it. Cancelled waiters
 * are dropped when they reach the front.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Execution;

/// <summary>
/// Small fair FIFO gate whose limit can change while work is waiting.
/// </summary>
internal sealed class DynamicConcurrencyGate
{
    private readonly object sync = new();
    private readonly Queue<Waiter> waiters = new();
    /// <summary>
    /// Counts leases handed out and not yet disposed, including ones just granted to waiters
    /// outside the lock.
    /// </summary>
    private int activeCount;

    public Task<IDisposable> AcquireAsync(int maximumConcurrency, CancellationToken cancellationToken)
    {
        if (maximumConcurrency < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumConcurrency));
        }

        cancellationToken.ThrowIfCancellationRequested();
        lock (sync)
        {
            // The fast path is skipped whenever anyone is queued, so a newcomer cannot overtake
            // waiting callers.
            if (activeCount < maximumConcurrency && waiters.Count == 0)
            {
                activeCount++;
                return Task.FromResult<IDisposable>(new Lease(this));
            }

            var waiter = new Waiter(maximumConcurrency);
            waiters.Enqueue(waiter);
            // If the token is cancelled right after the check above, the callback completes the
            // task as cancelled at once. The entry stays queued until Release discards it.
            waiter.RegisterCancellation(cancellationToken);
            return waiter.Completion.Task;
        }
    }

    private void Release()
    {
        var granted = new List<Waiter>();
        lock (sync)
        {
            activeCount--;
            while (waiters.Count > 0)
            {
                Waiter next = waiters.Peek();
                if (next.Completion.Task.IsCompleted)
                {
                    waiters.Dequeue().Dispose();
                    continue;
                }

                // The head blocks everyone behind it. A head with limit 2 and two active leases
                // stops granting, even if a later waiter allows 3.
                if (activeCount >= next.MaximumConcurrency)
                {
                    break;
                }

                granted.Add(waiters.Dequeue());
                activeCount++;
            }
        }

        foreach (Waiter waiter in granted)
        {
            waiter.Dispose();
            // Completion happens outside the lock. If cancellation won the race, the slot counted
            // for this waiter is given back through another Release.
            if (!waiter.Completion.TrySetResult(new Lease(this)))
            {
                Release();
            }
        }
    }

    private sealed class Lease(DynamicConcurrencyGate owner) : IDisposable
    {
        private int isDisposed;

        public void Dispose()
        {
            // Makes Dispose idempotent, so a lease frees its slot exactly once.
            if (Interlocked.Exchange(ref isDisposed, 1) == 0)
            {
                owner.Release();
            }
        }
    }

    private sealed class Waiter(int maximumConcurrency) : IDisposable
    {
        private CancellationTokenRegistration cancellationRegistration;

        public int MaximumConcurrency { get; } = maximumConcurrency;
        public TaskCompletionSource<IDisposable> Completion { get; } =
            new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void RegisterCancellation(CancellationToken cancellationToken)
        {
            cancellationRegistration = cancellationToken.Register(() =>
                Completion.TrySetCanceled(cancellationToken));
        }

        public void Dispose() => cancellationRegistration.Dispose();
    }
}
