/*
 * Limits how many AI executions run at once in this process by taking gates in sequence and
 * returning them as one disposable lease. The gates are one per profile, per project and per user,
 * plus one for each enabled governance policy in the execution's configuration snapshot that sets
 * a concurrency maximum. The gate dictionaries are shared by every call on an instance, so
 * executions with the same profile, project, user or policy scope compete for the same capacity.
 * Disposing the lease, or a failure or cancellation while waiting, frees the held gates in reverse
 * order.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using RuntimeWebMain.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Governance;

namespace SybeNix.WebMvcApplication.Code.AI.Execution
{
  /// <summary>
  /// Erzwingt einprozessige Limits pro KI-Profil, Projekt und Benutzer.
  /// </summary>
  public sealed class AiExecutionConcurrencyLimiter
  {
    /// <summary>
    /// The per-key limits are read only when a profile, project or user gate is first created, so
    /// that gate keeps its capacity for the life of this instance.
    /// </summary>
    private AiExecutionOptions options;
    /// <summary>
    /// Profile keys and governance scope keys match ignoring case, while project and user
    /// references match exactly.
    /// </summary>
    private readonly ConcurrentDictionary<string, SemaphoreSlim> profileGates = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, SemaphoreSlim> projectGates = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, SemaphoreSlim> userGates = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, DynamicConcurrencyGate> governanceGates = new ConcurrentDictionary<string, DynamicConcurrencyGate>(StringComparer.OrdinalIgnoreCase);

    /// <inheritdoc/>
    public AiExecutionConcurrencyLimiter(AiExecutionOptions options)
    {
      this.options = options;
    }

    /// <inheritdoc/>
    public async System.Threading.Tasks.Task<System.IDisposable> AcquireAsync(AiExecutionClaim claim, System.Threading.CancellationToken cancellationToken)
    {
      ArgumentNullException.ThrowIfNull(claim, nameof(claim));

      var execution = claim.Execution;

      ArgumentNullException.ThrowIfNull(execution, nameof(execution));

      // All fixed gates are looked up before any wait, so a limit below one, which makes
      // CreateGate throw, fails while no capacity is held yet.
      var gates = new System.Collections.Generic.List<System.Threading.SemaphoreSlim>();
      gates.Add(this.profileGates.GetOrAdd(execution.ProfileId, _ => CreateGate(this.options.MaximumConcurrentExecutionsPerProfile)));

      // A null or blank project reference skips the project limit; the same holds for the user
      // reference below.
      if (!string.IsNullOrWhiteSpace(execution.ProjectReference))
          gates.Add(this.projectGates.GetOrAdd(execution.ProjectReference!, _ => CreateGate(this.options.MaximumConcurrentExecutionsPerProject)));


      if (!string.IsNullOrWhiteSpace(execution.UserReference))
          gates.Add(this.userGates.GetOrAdd(execution.UserReference!, _ => CreateGate(this.options.MaximumConcurrentExecutionsPerUser)));


      var acquired = new System.Collections.Generic.List<System.IDisposable>();

      try
      {
        // Gates are taken in a fixed order: profile, project, user, then governance scopes. Each
        // lease is recorded right after its wait succeeds, so the catch block returns exactly what
        // was taken.
        foreach (var gate in gates)
        {
          await gate.WaitAsync(cancellationToken);
          acquired.Add((System.IDisposable )new SemaphoreLease(gate));
        }

        // The snapshot is parsed only after the fixed gates are held, so a parse failure reaches
        // the catch block and releases them.
        var snapshot = AiExecutionConfigurationSnapshot.Deserialize(claim.ConfigurationSnapshotJson);

        // Sorting by scope kind and then by reference makes concurrent callers take shared
        // governance gates in the same order rather than in opposite orders.
        foreach (var policy in snapshot.GovernancePolicies.Where(item => item.IsEnabled && item.MaximumConcurrentExecutions.HasValue)
          .OrderBy(item => item.ScopeKind)
          .ThenBy(item => item.ScopeReference, StringComparer.OrdinalIgnoreCase))
        {
          // Example: a policy whose scope kind has the numeric value 2 and reference "Team" uses
          // key "2:Team". That key also matches "2:team" because the dictionary ignores case.
          var scopeKey = ((int)policy.ScopeKind)+":"+policy.ScopeReference;
          var gate = this.governanceGates.GetOrAdd(scopeKey, _ => new DynamicConcurrencyGate());
          // The policy's limit is passed on every acquisition rather than fixed when the
          // governance gate is created.
          acquired.Add(await gate.AcquireAsync(policy.MaximumConcurrentExecutions!.Value, cancellationToken));
        }

        return new GateLease(acquired);
      }
      catch
      {
        ReleaseReverse(acquired);
        throw;
      }
    }

    /// <summary>
    /// Initial and maximum count are both the limit, so a new gate starts fully free; with a limit
    /// of 2, two executions enter and a third waits.
    /// </summary>
    private static System.Threading.SemaphoreSlim CreateGate(int maximumConcurrency)
    {
      if (maximumConcurrency < 1)
          throw new InvalidOperationException("Das KI-Parallelitätslimit muss positiv sein.");


      return new System.Threading.SemaphoreSlim(maximumConcurrency, maximumConcurrency);
    }

    /// <summary>
    /// Disposes from the most recently acquired lease back to the first.
    /// </summary>
    private static void ReleaseReverse(System.Collections.Generic.IReadOnlyList<System.IDisposable> gates)
    {
      for (var index = gates.Count - 1; index >= 0; index--)
          gates[index].Dispose();

    }
    private sealed class GateLease : System.IDisposable
    {
      /// <summary>
      /// Meldet belegte Kapazitäten in umgekehrter Erwerbsreihenfolge zurück.
      /// </summary>
      private System.Collections.Generic.IReadOnlyList<System.IDisposable> gates;
      /// <summary>
      /// Verhindert doppelte Rückgabe einer Kapazität.
      /// </summary>
      private int isDisposed;

      /// <inheritdoc/>
      public GateLease(System.Collections.Generic.IReadOnlyList<System.IDisposable> gates)
      {
        this.gates = gates;
      }

      /// <inheritdoc/>
      public void Dispose()
      {
        // Interlocked.Exchange lets only the first of any number of Dispose calls, including
        // concurrent ones, release the gates.
        if (Interlocked.Exchange(ref this.isDisposed, 1) == 0)
            AiExecutionConcurrencyLimiter.ReleaseReverse(this.gates);

      }
    }
    private sealed class SemaphoreLease : System.IDisposable
    {
      /// <summary>
      /// Enthält die belegte Ausführungsgrenze.
      /// </summary>
      private System.Threading.SemaphoreSlim semaphore;
      /// <summary>
      /// Verhindert doppelte Rückgabe einer Kapazität.
      /// </summary>
      private int isDisposed;

      /// <inheritdoc/>
      public SemaphoreLease(System.Threading.SemaphoreSlim semaphore)
      {
        this.semaphore = semaphore;
      }

      /// <inheritdoc/>
      public void Dispose()
      {
        // A second release would hand out a slot that was never taken, and past the maximum count
        // SemaphoreSlim throws SemaphoreFullException.
        if (Interlocked.Exchange(ref this.isDisposed, 1) == 0)
            this.semaphore.Release();

      }
    }
    }
}
